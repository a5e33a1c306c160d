// Stand-in for the Unity engine's player loop: the host program builds scenes and drives frames
// through this class. Order of a frame: scene loads, Start, FixedUpdate + physics steps, Update,
// coroutines, animation/audio, LateUpdate, end-of-frame coroutines, destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal object waitFor;
		internal int resumeFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
	}

	public static class EngineHost
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly List<Component> components = new List<Component>();
		static readonly List<Component> pendingStart = new List<Component>();
		static List<Component> deferredAwake;
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static double fixedAccumulator;
		static bool endOfFrame;

		// Builds the named scene's objects; Application.LoadLevelAsync calls it.
		public static Action<string> SceneLoader;

		// The engine's log, one line a message; errors start with "ERROR: ".
		public static readonly List<string> Log = new List<string>();
		public static int ErrorCount;

		/// <summary>
		/// Every frame lasts exactly FrameTime in this stub, unlike Unity, where a frame's length
		/// is measured from real time.
		/// </summary>
		public static float FrameTime = 0.02f;
		public static int FrameCount { get { return Time.frameCount; } }

		public static void Reset()
		{
			foreach (GameObject go in Objects.ToArray()) go.DestroyNow();
			Objects.Clear();
			components.Clear();
			pendingStart.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			loads.Clear();
			deferredAwake = null;
			Log.Clear();
			ErrorCount = 0;
			fixedAccumulator = 0;
			Time.Reset();
			Input.Reset();
			Random.seed = 0;
			Application.loadedLevelName = "";
			Physics.Reset();
		}

		// Builds a scene as the engine loads one: every object first, then Awake on the active ones.
		public static void LoadScene(string name, Action build)
		{
			Application.loadedLevelName = name;
			deferredAwake = new List<Component>();
			try { build(); }
			finally
			{
				List<Component> list = deferredAwake;
				deferredAwake = null;
				foreach (Component c in list) Deserialized(c);
				foreach (Component c in list)
					if (!c.destroyed && !c.awoken && c.gameObject.activeInHierarchy) Awake(c);
			}
		}

		// A script loaded with a scene has no null serialized strings, arrays or lists: they load empty.
		static void Deserialized(Component c)
		{
			if (!(c is MonoBehaviour)) return;
			for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(c) != null) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(c, "");
					else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
				}
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++) Step();
		}

		public static void Step()
		{
			// What the host had destroyed between frames (in a click's handlers) is gone before this
			// frame's physics, as it would be after the Update that handled the click.
			ProcessDestroys();
			Time.BeginFrame(FrameTime);
			Input.BeginFrame();
			ProgressLoads();
			RunStarts();
			fixedAccumulator += FrameTime;
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.BeginFixedStep();
				CallAll("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
			}
			Time.EndFixedSteps();
			CallAll("Update");
			ResumeCoroutines();
			foreach (Component c in components.ToArray())
				if (!c.destroyed && c.gameObject.activeInHierarchy) c.EngineUpdate(Time.deltaTime);
			CallAll("LateUpdate");
			endOfFrame = true;
			ResumeCoroutines();
			endOfFrame = false;
			ProcessDestroys();
		}

		internal static void Register(GameObject go) { Objects.Add(go); }
		internal static void Unregister(GameObject go) { Objects.Remove(go); }

		internal static void Added(Component c)
		{
			components.Add(c);
			if (deferredAwake != null) deferredAwake.Add(c);
			else if (c.gameObject.activeInHierarchy) Awake(c);
		}

		internal static void AddedQuietly(Component c) { components.Add(c); }

		internal static void Removed(Component c)
		{
			components.Remove(c);
			pendingStart.Remove(c);
			coroutines.RemoveAll(r => r.owner == c);
		}

		internal static void WakeUp(GameObject go)
		{
			if (deferredAwake != null || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (!c.awoken && !c.destroyed) Awake(c);
			foreach (Transform child in go.transform.Children().ToArray()) WakeUp(child.gameObject);
		}

		static void Awake(Component c)
		{
			c.awoken = true;
			Messages.CallLifecycle(c, "Awake");
			if (c is MonoBehaviour) pendingStart.Add(c);
		}

		static bool Runs(Component c)
		{
			return !c.destroyed && c.awoken && c.gameObject.activeInHierarchy && ((Behaviour)c).enabled;
		}

		static void RunStarts()
		{
			while (true)
			{
				Component next = pendingStart.Find(Runs);
				if (next == null) return;
				pendingStart.Remove(next);
				next.started = true;
				Messages.CallLifecycle(next, "Start");
			}
		}

		static void CallAll(string callback)
		{
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour) || !c.started || !Runs(c)) continue;
				MethodInfo m = Messages.Callback(c.GetType(), callback);
				if (m != null) Messages.Invoke(c, m, null);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void ProcessDestroys()
		{
			foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray())
			{
				if (entry.Value > Time.time + 1e-5f) continue;
				destroyQueue.Remove(entry);
				if (entry.Key != null) entry.Key.DestroyNow();
			}
		}

		internal static void StartCoroutine(Coroutine c)
		{
			coroutines.Add(c);
			Advance(c);
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more)
			{
				coroutines.Remove(c);
				return;
			}
			object yielded = c.routine.Current;
			c.waitFor = yielded;
			c.resumeFrame = endOfFrame || !(yielded is WaitForEndOfFrame) ? Time.frameCount + 1 : Time.frameCount;
		}

		static bool Ready(Coroutine c)
		{
			object yielded = c.waitFor;
			if (yielded is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= c.resumeFrame;
			if (endOfFrame) return false;
			if (yielded is AsyncOperation) return ((AsyncOperation)yielded).isDone;
			if (yielded is WWW) return ((WWW)yielded).isDone;
			// In this stub any other yielded value, including a Coroutine, resumes on the next
			// frame, unlike Unity, which waits for a yielded Coroutine to finish.
			return Time.frameCount >= c.resumeFrame;
		}

		static void ResumeCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!coroutines.Contains(c)) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
				if (Ready(c)) Advance(c);
			}
		}

		internal static AsyncOperation BeginLoad(string name)
		{
			AsyncOperation op = new AsyncOperation(name);
			loads.Add(op);
			return op;
		}

		// A level load takes a few frames; on the last one the old scene goes and the new one is built.
		static void ProgressLoads()
		{
			foreach (AsyncOperation op in loads.ToArray())
			{
				op.progress = Mathf.Min(0.9f, op.progress + 0.3f);
				if (op.progress < 0.9f) continue;
				loads.Remove(op);
				foreach (GameObject go in Objects.ToArray())
					if (go.transform.parent == null && !go.persistent) go.DestroyNow();
				if (SceneLoader != null) LoadScene(op.levelName, () => SceneLoader(op.levelName));
				else Application.loadedLevelName = op.levelName;
				op.progress = 1f;
				op.isDone = true;
			}
		}

		internal static void Write(string line)
		{
			Log.Add(line);
		}
	}
}
