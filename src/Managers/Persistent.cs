using UnityEngine;

/// <summary>
/// The game-wide managers: each is made on first use, on an object of its own that stays across
/// level loads.
/// </summary>
public static class Persistent
{
	public static T Instance<T>(ref T instance) where T : MonoBehaviour
	{
		if (instance == null)
		{
			GameObject go = new GameObject(typeof(T).Name);
			Object.DontDestroyOnLoad(go);
			instance = go.AddComponent<T>();
		}
		return instance;
	}
}
