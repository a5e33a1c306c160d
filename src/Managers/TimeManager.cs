using UnityEngine;

/// <summary>
/// Owns the game clock every timer reads. It advances with the engine's frames, scaled by the
/// source's TimeMultiplier, and stands still while the source is paused; the level hears
/// OnPause and OnResume when the clock stops and goes on.
/// </summary>
public class TimeManager : MonoBehaviour
{
	protected static TimeManager instance;
	protected SBS.Core.TimeSource masterSource = new SBS.Core.TimeSource();
	protected bool wasPaused;

	public static TimeManager Instance { get { return Persistent.Instance(ref instance); } }

	public SBS.Core.TimeSource MasterSource { get { return masterSource; } }

	void Update()
	{
		masterSource.Advance(Time.deltaTime);
		if (masterSource.IsPaused != wasPaused && LevelRoot.Instance != null)
		{
			wasPaused = masterSource.IsPaused;
			LevelRoot.Instance.BroadcastMessage(wasPaused ? "OnPause" : "OnResume", SendMessageOptions.DontRequireReceiver);
		}
	}
}
