using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;

/// <summary>
/// Drives the engine stand-in's frame loop on typed commands, one a line:
///   wait N          run N frames (50 a second)
///   key K [N]       press key K for N frames (default 1), then release it for a frame
///   down K / up K   hold or release key K across the next commands
///   click NAME      click the button of that name on the screen, then run a frame
/// Keys are engine key names (x, space, p, up, down, left, right, 1..7, t, y, ...).
/// </summary>
public class ExampleHost
{
	public SceneBuilder Scene { get { return SceneBuilder.Current; } }
	int logShown;

	public ExampleHost(string levelName, Action<SceneBuilder> extra = null)
	{
		SceneBuilder.Start(levelName, extra);
	}

	public string Execute(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return "";
		string command = words[0].ToLowerInvariant();
		switch (command)
		{
			case "wait":
				EngineHost.Step(int.Parse(words[1]));
				break;
			case "key":
				Input.SetKey(Input.KeyFromName(words[1]), true);
				EngineHost.Step(words.Length > 2 ? int.Parse(words[2]) : 1);
				Input.SetKey(Input.KeyFromName(words[1]), false);
				EngineHost.Step();
				break;
			case "down":
			case "up":
				Input.SetKey(Input.KeyFromName(words[1]), command == "down");
				break;
			case "click":
				if (!Click(words[1])) return "no button " + words[1] + " on the screen\n";
				break;
			default:
				return "unknown command: " + line + "\n";
		}
		return NewLog() + Screen();
	}

	/// <summary>
	/// A mouse click on the topmost shown clip of that name: down, up and click events, then a frame.
	/// </summary>
	public bool Click(string name)
	{
		MovieClip button = Find(MovieClipOverlayCameraBehaviour.instance.stage, name);
		if (button == null) return false;
		Input.SetKey(KeyCode.Mouse0, true);
		button.dispatchEvent(new MouseEvent(MouseEvent.MOUSE_DOWN));
		button.dispatchEvent(new MouseEvent(MouseEvent.MOUSE_UP));
		button.dispatchEvent(new MouseEvent(MouseEvent.CLICK));
		EngineHost.Step();
		Input.SetKey(KeyCode.Mouse0, false);
		return true;
	}

	public static MovieClip Find(DisplayObjectContainer container, string name)
	{
		for (int i = container.numChildren - 1; i >= 0; i--)
		{
			DisplayObject child = container.getChildAt(i);
			if (!child.IsShown()) continue;
			if (child.name == name && child is MovieClip) return (MovieClip)child;
			DisplayObjectContainer inner = child as DisplayObjectContainer;
			MovieClip found = inner == null ? null : Find(inner, name);
			if (found != null) return found;
		}
		return null;
	}

	string NewLog()
	{
		StringBuilder text = new StringBuilder();
		for (; logShown < EngineHost.Log.Count; logShown++) text.Append("log: ").Append(EngineHost.Log[logShown]).Append('\n');
		return text.ToString();
	}

	static readonly Dictionary<int, string> pages = new Dictionary<int, string> {
		{ AC2_Interface.Void, "Void" }, { AC2_Interface.Loading, "Loading" }, { AC2_Interface.StartPage, "StartPage" },
		{ AC2_Interface.IngamePage, "IngamePage" }, { AC2_Interface.RewardPage, "RewardPage" },
		{ AC2_Interface.NegRewardPage, "NegRewardPage" }, { AC2_Interface.FinalRewardPage, "FinalRewardPage" } };

	/// <summary>
	/// What the screen shows: the interface page, time, score and player position, then every
	/// shown text and the shown buttons.
	/// </summary>
	public string Screen()
	{
		StringBuilder text = new StringBuilder();
		GameObject ui = GameObject.FindGameObjectWithTag("Interface");
		AC2_GameManager game = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>();
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		string page;
		pages.TryGetValue(ui.GetComponent<AC2_Interface>().State, out page);
		text.AppendFormat(CultureInfo.InvariantCulture, "screen: frame {0}, page {1}, level {2}, time {3:0.00}, score {4}, player {5}\n",
			EngineHost.FrameCount, page, Application.loadedLevelName, game.GameplayTime, game.Score, player == null ? "-" : player.transform.position.ToString());
		List<string> buttons = new List<string>();
		Describe(MovieClipOverlayCameraBehaviour.instance.stage, text, buttons);
		if (buttons.Count > 0) text.Append("  buttons: ").Append(string.Join(" ", buttons)).Append('\n');
		return text.ToString();
	}

	static void Describe(DisplayObjectContainer container, StringBuilder text, List<string> buttons)
	{
		for (int i = 0; i < container.numChildren; i++)
		{
			DisplayObject child = container.getChildAt(i);
			if (!child.IsShown()) continue;
			TextField field = child as TextField;
			if (field != null && field.text.Length > 0) text.Append("  ").Append(child.parent.name).Append('/').Append(child.name).Append(": ").Append(field.text).Append('\n');
			if (child is MovieClip && (child.hasEventListener(MouseEvent.MOUSE_DOWN) || child.hasEventListener(MouseEvent.CLICK)) && !buttons.Contains(child.name))
				buttons.Add(child.name);
			if (child is DisplayObjectContainer) Describe((DisplayObjectContainer)child, text, buttons);
		}
	}
}
