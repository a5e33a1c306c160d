// Stand-in for the SWF runtime (the overlay camera that owns the stage), written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.display
{
	public class MovieClipOverlayCameraBehaviour : MonoBehaviour
	{
		public static string overlayCameraName = "MovieClipOverlayCamera";
		static MovieClipOverlayCameraBehaviour current;

		readonly Stage stageRoot = new Stage();

		// Made on first use (and again once destroyed) on the GameObject named overlayCameraName.
		public static MovieClipOverlayCameraBehaviour instance
		{
			get
			{
				if (current == null)
				{
					GameObject go = GameObject.Find(overlayCameraName);
					if (go == null) go = new GameObject(overlayCameraName);
					current = go.GetComponent<MovieClipOverlayCameraBehaviour>();
					if (current == null) current = go.AddComponent<MovieClipOverlayCameraBehaviour>();
				}
				return current;
			}
		}

		public Stage stage { get { return stageRoot; } }

		// Advances every playing clip on the display list, hidden ones too, by one frame. Frame
		// scripts may take clips off the list: those are skipped.
		void Update()
		{
			List<MovieClip> clips = new List<MovieClip>();
			Collect(stageRoot, clips);
			foreach (MovieClip clip in clips)
				if (clip.IsUnder(stageRoot)) clip.Advance();
		}

		static void Collect(DisplayObjectContainer container, List<MovieClip> clips)
		{
			for (int i = 0; i < container.numChildren; i++)
			{
				DisplayObject child = container.getChildAt(i);
				if (child is MovieClip) clips.Add((MovieClip)child);
				if (child is DisplayObjectContainer) Collect((DisplayObjectContainer)child, clips);
			}
		}
	}
}
