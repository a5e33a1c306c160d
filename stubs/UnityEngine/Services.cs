// Stand-in for the Unity engine's services (Time, Input, Screen, Application, PlayerPrefs, WWW, Debug,
// Gizmos, Resources, the yield instructions and attributes), written from the game's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime;
		// The engine keeps its physics step above a small minimum, whatever the game sets.
		public static float fixedDeltaTime { get { return fixedStep; } set { fixedStep = Math.Max(value, 0.0001f); } }
		static float fixedStep = 0.02f;
		public static float time;
		public static float fixedTime;
		public static float realtimeSinceStartup;
		public static int frameCount;
		static float frameDelta;

		internal static void Reset()
		{
			deltaTime = 0f;
			fixedDeltaTime = 0.02f;
			time = fixedTime = realtimeSinceStartup = 0f;
			frameCount = 0;
		}

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			frameDelta = deltaTime = dt;
			time += dt;
			// This advances only by the simulated frame step, not by the wall clock as in Unity.
			realtimeSinceStartup += dt;
		}

		internal static void BeginFixedStep()
		{
			// Time.time keeps the frame's value during fixed steps, whereas in Unity it reads as
			// fixedTime inside FixedUpdate.
			fixedTime += fixedDeltaTime;
			deltaTime = fixedDeltaTime;
		}

		internal static void EndFixedSteps() { deltaTime = frameDelta; }
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl,
		Mouse0, Mouse1, Mouse2
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> now = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> before = new HashSet<KeyCode>();

		// The host says which keys (and mouse buttons, as Mouse0..2) are down from the next frame on.
		public static void SetKey(KeyCode key, bool down)
		{
			if (down) held.Add(key); else held.Remove(key);
		}

		internal static void Reset() { held.Clear(); now.Clear(); before.Clear(); }

		internal static void BeginFrame()
		{
			before.Clear();
			before.UnionWith(now);
			now.Clear();
			now.UnionWith(held);
		}

		public static KeyCode KeyFromName(string name)
		{
			string n = name.Trim().ToLowerInvariant();
			if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
			switch (n)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "enter": return KeyCode.Return;
				case "esc": return KeyCode.Escape;
			}
			KeyCode key;
			if (Enum.TryParse(name.Trim(), true, out key)) return key;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static bool GetKey(KeyCode key) { return now.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return now.Contains(key) && !before.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !now.Contains(key) && before.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

		public static float GetAxisRaw(string axis)
		{
			if (axis == "Horizontal") return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
			if (axis == "Vertical") return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
			throw new ArgumentException("Input Axis " + axis + " is not setup.");
		}

		static float Axis(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed sizes unless the host assigns them, where Unity reports the size of the
		/// actual window or screen.
		/// </summary>
		public static int width = 800;
		public static int height = 600;
		public static bool showCursor = true;
	}

	public sealed class AsyncOperation : YieldInstruction
	{
		internal readonly string levelName;
		public bool isDone;
		public float progress;
		internal AsyncOperation(string levelName) { this.levelName = levelName; }
	}

	public static class Application
	{
		public static string loadedLevelName = "";

		public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.BeginLoad(name); }
		/// <summary>
		/// This is always true, and the progress below is always 1, for any name; Unity returns
		/// false for a level that is not in the build.
		/// </summary>
		public static bool CanStreamedLevelBeLoaded(string name) { return true; }
		public static float GetStreamProgressForLevel(string name) { return 1f; }

		// There is no browser page: the script is only logged.
		public static void ExternalEval(string script) { Debug.Log("ExternalEval: " + script); }
	}

	public static class PlayerPrefs
	{
		// Where the values are kept between runs; the host may point it elsewhere.
		public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin", "playerprefs.txt");
		static Dictionary<string, string> values;
		static string loadedFrom;

		static Dictionary<string, string> Values()
		{
			if (values == null || loadedFrom != FilePath)
			{
				values = new Dictionary<string, string>();
				loadedFrom = FilePath;
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int eq = line.IndexOf('=');
						if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
					}
			}
			return values;
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			string v;
			int result;
			return Values().TryGetValue(key, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static void SetInt(string key, int value) { Values()[key] = value.ToString(CultureInfo.InvariantCulture); }

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Values()) lines.Add(kv.Key + "=" + kv.Value);
			File.WriteAllLines(FilePath, lines);
		}
	}

	// No network here: a request completes at once without sending anything.
	public sealed class WWW
	{
		public readonly string url;
		public WWW(string url) : this(url, null) { }
		public WWW(string url, byte[] postData) { this.url = url; }
		public bool isDone { get { return true; } }
		public string error { get { return "no network"; } }
		public string text { get { return ""; } }
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.Write(message == null ? "Null" : message.ToString()); }

		public static void LogError(object message)
		{
			EngineHost.ErrorCount++;
			EngineHost.Write("ERROR: " + message);
		}

		public static void LogException(Exception e) { LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
		/// <summary>
		/// These draw nothing here; in Unity the lines appear in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		// Files of the Resources folder beside the program; a text file loads as a TextAsset.
		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			foreach (string ext in new[] { ".txt", ".csv", ".bytes", "" })
			{
				string file = Path.Combine(dir, path + ext);
				if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
			}
			return null;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type[] Types;
		public RequireComponent(Type type) { Types = new[] { type }; }
		public RequireComponent(Type type, Type type2) { Types = new[] { type, type2 }; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
