/*
 * Times each queued obstacle on the master clock, so its fall waits while the clock is paused or
 * slowed. Update checks every obstacle each frame against its reported state and times;
 * ResetObstacles empties both lists, so a later reset only touches obstacles and falls added
 * since.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives falling obstacles: a queued obstacle shakes (FallInSeconds, OnReadyToFall), falls
/// after its seconds (OnFall) and is gone once the master clock passes its DeactivationTime
/// (OnDeactivate). ResetObstacles brings every one back with its triggering sequence.
/// </summary>
public class ObstaclesManager : MonoBehaviour
{
	protected class ScheduledObstacle
	{
		public Obstacle obstacle;
		/// <summary>
		/// Master clock time of the fall, e.g. added at TotalTime 10 with seconds 2 gives 12.
		/// </summary>
		public float fallTime;
	}

	protected List<FallingObstacles> triggeredFalls = new List<FallingObstacles>();
	protected List<ScheduledObstacle> obstacles = new List<ScheduledObstacle>();

	public void NotifyTriggerdFalls(FallingObstacles falls)
	{
		// Skipping duplicates makes each one's Reactivate run once a reset.
		if (!triggeredFalls.Contains(falls))
			triggeredFalls.Add(falls);
	}

	public void AddFallingObstacle(GameObject obstacleGO, float seconds)
	{
		ScheduledObstacle scheduled = new ScheduledObstacle();
		scheduled.obstacle = obstacleGO.GetComponent<Obstacle>();
		scheduled.fallTime = TimeManager.Instance.MasterSource.TotalTime + seconds;
		obstacles.Add(scheduled);

		obstacleGO.SendMessage("FallInSeconds", seconds);
		obstacleGO.SendMessage("OnReadyToFall");
	}

	public void ResetObstacles()
	{
		foreach (ScheduledObstacle scheduled in obstacles)
		{
			scheduled.obstacle.gameObject.active = true;
			scheduled.obstacle.SendMessage("OnReactivate");
		}
		obstacles.Clear();

		foreach (FallingObstacles falls in triggeredFalls)
		{
			falls.Reactivate();
		}
		triggeredFalls.Clear();
	}

	void Update()
	{
		float currentTime = TimeManager.Instance.MasterSource.TotalTime;
		foreach (ScheduledObstacle scheduled in obstacles)
		{
			Obstacle obstacle = scheduled.obstacle;
			// The else keeps OnFall and OnDeactivate on separate frames for one obstacle.
			if (obstacle.CurrentState == Obstacle.State.ReadyToFall && currentTime >= scheduled.fallTime)
			{
				obstacle.SendMessage("OnFall");
			}
			else if (obstacle.CurrentState == Obstacle.State.Falling && currentTime > obstacle.DeactivationTime)
			{
				obstacle.SendMessage("OnDeactivate");
				// Deactivated obstacles stay in the list, so ResetObstacles can bring them back.
				obstacle.gameObject.active = false;
			}
		}
	}
}
