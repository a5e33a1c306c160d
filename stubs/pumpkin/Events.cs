// Stand-in for the SWF runtime (events), written from the game's calls.
using System;
using System.Collections.Generic;

namespace pumpkin.events
{
	public class CEvent
	{
		public string type;
		public object target;
		public object currentTarget;

		public CEvent(string type) { this.type = type; }
	}

	public class MouseEvent : CEvent
	{
		public const string CLICK = "click";
		public const string MOUSE_DOWN = "mouseDown";
		public const string MOUSE_UP = "mouseUp";
		public const string MOUSE_ENTER = "mouseEnter";
		public const string MOUSE_LEAVE = "mouseLeave";

		public MouseEvent(string type) : base(type) { }
	}

	public class EventDispatcher
	{
		public delegate void EventCallback(CEvent e);

		readonly Dictionary<string, List<EventCallback>> listeners = new Dictionary<string, List<EventCallback>>();

		// Adding the same callback twice keeps both: a dispatch then calls it twice.
		public void addEventListener(string type, EventCallback callback)
		{
			List<EventCallback> list;
			if (!listeners.TryGetValue(type, out list)) listeners[type] = list = new List<EventCallback>();
			list.Add(callback);
		}

		// Removes the last listener equal to callback (same target and method), if any.
		public void removeEventListener(string type, EventCallback callback)
		{
			List<EventCallback> list;
			if (!listeners.TryGetValue(type, out list)) return;
			int i = list.LastIndexOf(callback);
			if (i >= 0) list.RemoveAt(i);
		}

		public void removeAllEventListeners(string type)
		{
			listeners.Remove(type);
		}

		public bool hasEventListener(string type)
		{
			List<EventCallback> list;
			return listeners.TryGetValue(type, out list) && list.Count > 0;
		}

		public void dispatchEvent(CEvent e)
		{
			e.target = this;
			e.currentTarget = this;
			List<EventCallback> list;
			if (!listeners.TryGetValue(e.type, out list)) return;
			foreach (EventCallback callback in list.ToArray()) callback(e);
		}
	}
}
