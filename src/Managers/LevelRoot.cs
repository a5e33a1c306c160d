using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's persistent root: the interface and the managers are its children, and the objects
/// of each loaded level are adopted under it, so a broadcast from here reaches all of them.
/// Before a level load it hands the old level back to the scene, which the load then clears.
/// </summary>
public class LevelRoot : MonoBehaviour
{
	protected static LevelRoot instance;
	protected List<Transform> levelObjects = new List<Transform>();

	public static LevelRoot Instance { get { return instance; } }

	public GameObject Root { get { return gameObject; } }

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		Initialize();
	}

	/// <summary>
	/// Adopts the root objects of the loaded level.
	/// </summary>
	public void Initialize()
	{
		foreach (Object found in FindObjectsOfType(typeof(Transform)))
		{
			Transform t = (Transform)found;
			if (t.parent != null || t == transform)
				continue;
			t.parent = transform;
			levelObjects.Add(t);
		}
	}

	void OnLoadNewLevel()
	{
		foreach (Transform t in levelObjects)
		{
			if (t != null)
				t.parent = null;
		}
		levelObjects.Clear();
	}
}
