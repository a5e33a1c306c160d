// Stand-in for the SWF runtime (display list and timelines), written from the game's calls.
using System;
using System.Collections.Generic;
using pumpkin.events;

namespace pumpkin.display
{
	public class DisplayObject : EventDispatcher
	{
		public string name = "";
		public bool visible = true;
		public float alpha = 1f;
		public float x;
		public float y;
		public float scaleX = 1f;
		public float scaleY = 1f;
		internal DisplayObjectContainer container;

		public DisplayObjectContainer parent { get { return container; } }

		// No art: every placeholder has a fixed nominal size.
		internal virtual float nominalWidth { get { return 100f; } }
		internal virtual float nominalHeight { get { return 100f; } }
		public float width { get { return nominalWidth * Math.Abs(scaleX); } }
		public float height { get { return nominalHeight * Math.Abs(scaleY); } }

		// On screen: on a stage's display list, and it and every parent visible with alpha above 0.
		public bool IsShown()
		{
			for (DisplayObject d = this; d != null; d = d.container)
			{
				if (!d.visible || d.alpha <= 0f) return false;
				if (d is Stage) return true;
			}
			return false;
		}

		internal bool IsUnder(DisplayObjectContainer root)
		{
			for (DisplayObject d = this; d != null; d = d.container)
				if (d == root) return true;
			return false;
		}
	}

	public class DisplayObjectContainer : DisplayObject
	{
		readonly List<DisplayObject> children = new List<DisplayObject>();
		public bool mouseChildrenEnabled = true;

		public int numChildren { get { return children.Count; } }

		public DisplayObject getChildAt(int index) { return children[index]; }

		public DisplayObject addChild(DisplayObject child) { return addChildAt(child, int.MaxValue); }

		// An index beyond the child count appends. A child is first taken from its old parent.
		public DisplayObject addChildAt(DisplayObject child, int index)
		{
			if (child == null || IsUnder(child as DisplayObjectContainer)) return child;
			if (child.container != null) child.container.removeChild(child);
			children.Insert(Math.Max(0, Math.Min(index, children.Count)), child);
			child.container = this;
			return child;
		}

		// Removing a child that is not here does nothing.
		public DisplayObject removeChild(DisplayObject child)
		{
			if (child == null || !children.Remove(child)) return child;
			child.container = null;
			return child;
		}

		// A placeholder has no named children of its own: the first look-up makes a blank one.
		public T getChildByName<T>(string name) where T : DisplayObject, new()
		{
			foreach (DisplayObject child in children)
				if (child.name == name && child is T) return (T)child;
			T made = new T();
			made.name = name;
			addChild(made);
			return made;
		}
	}

	public class Stage : DisplayObjectContainer
	{
	}

	// A placeholder's timeline starts with frame 1 only. A label gets the next free frame after the
	// last one the first time it is named; a frame number beyond the end extends the timeline.
	public class MovieClip : DisplayObjectContainer
	{
		readonly string symbol;
		readonly Dictionary<string, int> labels = new Dictionary<string, int>();
		readonly Dictionary<int, EventCallback> scripts = new Dictionary<int, EventCallback>();
		int frame = 1;
		int frames = 1;
		bool playing = true;
		bool inScript;

		public MovieClip() { }
		public MovieClip(string symbolPath) { symbol = symbolPath; }

		public string symbolPath { get { return symbol; } }
		public bool isPlaying { get { return playing; } }

		// The label of the current frame or the nearest one before it; null when there is none.
		public string currentLabel
		{
			get
			{
				string label = null;
				int at = 0;
				foreach (KeyValuePair<string, int> entry in labels)
					if (entry.Value <= frame && entry.Value > at)
					{
						label = entry.Key;
						at = entry.Value;
					}
				return label;
			}
		}

		public void play() { playing = true; }
		public void stop() { playing = false; }
		public void gotoAndStop(int f) { playing = false; GoTo(f); }
		public void gotoAndStop(string label) { playing = false; GoTo(FrameOf(label)); }
		public void gotoAndPlay(int f) { playing = true; GoTo(f); }
		public void gotoAndPlay(string label) { playing = true; GoTo(FrameOf(label)); }

		// One script a frame, as in Flash: a later call replaces the earlier script.
		public void addFrameScript(string label, EventCallback callback)
		{
			scripts[FrameOf(label)] = callback;
		}

		// A label named for the first time starts after ten more blank frames, so a clip playing
		// towards it takes a few engine frames to get there.
		int FrameOf(string label)
		{
			int f;
			if (!labels.TryGetValue(label, out f)) labels[label] = f = frames += 10;
			return f;
		}

		void GoTo(int f)
		{
			f = Math.Max(1, f);
			if (f > frames) frames = f;
			Enter(f);
		}

		// One engine frame of a playing clip; past the last frame it loops to frame 1.
		internal void Advance()
		{
			if (playing) Enter(frame < frames ? frame + 1 : 1);
		}

		// Scripts run only when the playhead moves to another frame, and not while this clip's
		// own script is running, so a script going to its own label cannot recurse.
		void Enter(int f)
		{
			if (f == frame) return;
			frame = f;
			EventCallback callback;
			if (inScript || !scripts.TryGetValue(f, out callback) || callback == null) return;
			CEvent e = new CEvent("frameScript");
			e.target = this;
			e.currentTarget = this;
			inScript = true;
			try { callback(e); }
			finally { inScript = false; }
		}
	}
}
