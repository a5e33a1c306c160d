// Stand-in for the Unity engine (SendMessage, BroadcastMessage and the script callbacks): methods are
// found by name on the scripts, private ones included, as the engine does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Script methods are found by reflection and cached per type and name. Send and Broadcast skip
	/// inactive objects but still reach disabled scripts, and an exception in a receiver is logged
	/// without stopping delivery, as in Unity.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	internal static class Messages
	{
		static readonly Dictionary<string, List<MethodInfo>> cache = new Dictionary<string, List<MethodInfo>>();

		// Methods of that name, the most derived declaration first.
		static List<MethodInfo> Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			List<MethodInfo> list;
			if (cache.TryGetValue(key, out list)) return list;
			list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
			cache[key] = list;
			return list;
		}

		static bool Accepts(ParameterInfo p, object value)
		{
			return value == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(value);
		}

		static object[] Arguments(MethodInfo m, object value, bool hasValue)
		{
			ParameterInfo[] ps = m.GetParameters();
			int given = hasValue ? 1 : 0;
			if (ps.Length < given)
				return ps.Length == 0 ? new object[0] : null;
			if (hasValue && !Accepts(ps[0], value)) return null;
			object[] args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				if (i < given) args[i] = value;
				else if (ps[i].IsOptional) args[i] = ps[i].DefaultValue;
				else return null;
			}
			return args;
		}

		// Calls the method on one script; returns false when the script has no method of that name.
		static bool Deliver(Component c, string name, object value, bool hasValue)
		{
			List<MethodInfo> methods = Find(c.GetType(), name);
			if (methods.Count == 0) return false;
			MethodInfo chosen = null;
			object[] args = null;
			foreach (MethodInfo m in methods)
			{
				if (m.GetParameters().Length == 0 && hasValue) continue;
				args = Arguments(m, value, hasValue);
				if (args != null) { chosen = m; break; }
			}
			if (chosen == null && hasValue)
				foreach (MethodInfo m in methods)
					if (m.GetParameters().Length == 0) { chosen = m; args = new object[0]; break; }
			if (chosen == null)
			{
				Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": the arguments do not fit");
				return true;
			}
			Invoke(c, chosen, args);
			return true;
		}

		// An exception in a script is logged and the caller goes on, as in the engine.
		internal static void Invoke(Component c, MethodInfo m, object[] args)
		{
			try
			{
				m.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		static bool DeliverToObject(GameObject go, string name, object value, bool hasValue)
		{
			bool found = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && Deliver(c, name, value, hasValue)) found = true;
			return found;
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if (go == null || !go.activeInHierarchy) return;
			if (!DeliverToObject(go, name, value, hasValue) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Broadcast(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if (go == null || !go.activeInHierarchy) return;
			if (!BroadcastTo(go, name, value, hasValue) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + name + " has no receiver!");
		}

		static bool BroadcastTo(GameObject go, string name, object value, bool hasValue)
		{
			if (go.destroyed || !go.activeInHierarchy) return false;
			bool found = DeliverToObject(go, name, value, hasValue);
			foreach (Transform child in go.transform.Children().ToArray())
				if (BroadcastTo(child.gameObject, name, value, hasValue)) found = true;
			return found;
		}

		// An engine callback (Awake, Start, Update...): a method without parameters, if the script has one.
		internal static MethodInfo Callback(Type type, string name)
		{
			foreach (MethodInfo m in Find(type, name))
				if (m.GetParameters().Length == 0) return m;
			return null;
		}

		/// <summary>
		/// This call drops the method's return value, so a Start or other callback written as an
		/// IEnumerator never runs its body here, unlike Unity, which runs such a Start as a
		/// coroutine.
		/// </summary>
		internal static void CallLifecycle(Component c, string name)
		{
			if (!(c is MonoBehaviour)) return;
			MethodInfo m = Callback(c.GetType(), name);
			if (m != null) Invoke(c, m, null);
		}
	}
}
