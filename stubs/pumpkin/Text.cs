// Stand-in for the SWF runtime (text fields), written from the game's calls.
using UnityEngine;
using pumpkin.display;

namespace pumpkin.text
{
	public class TextFormat
	{
		public Color color = Color.white;
		public bool fitSize;
		public string align = "left";
	}

	public class TextField : DisplayObject
	{
		public string text = "";
		public bool multiline;
		TextFormat format = new TextFormat();

		public TextFormat textFormat
		{
			get { return format; }
			set { format = value ?? new TextFormat(); }
		}

		internal override float nominalHeight { get { return 20f; } }
	}
}
