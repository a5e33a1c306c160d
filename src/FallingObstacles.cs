/*
 * Runs a timed sequence of falling obstacles once the player enters this object's trigger. The
 * start time is recorded, the ObstaclesManager found through the GameManagers tag is notified, and
 * Update hands each obstacle to that manager once its delay has passed. The trigger fires only
 * once, until Reactivate clears the flags and reruns Start.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Level/FallingObstacles")]
[RequireComponent(typeof(BoxCollider))]
public class FallingObstacles : MonoBehaviour
{
    [System.Serializable]
    public class ScheduledFall
    {
        public GameObject obstacle;
        public float delay;
        public bool falling = false;
        public float fallInSeconds = 1.0f;
    }

    public List<ScheduledFall> scheduledFalls;

    protected ObstaclesManager obstaclesManager;
    protected bool sequenceStarted = false;
    protected float sequenceStartTime;
    protected bool sequenceEnded;

    public void Reactivate()
    {
        sequenceStarted = false;
        sequenceStartTime = 0.0f;
        sequenceEnded = false;
        Start();
    }

    void Start()
    {
        obstaclesManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<ObstaclesManager>();
        foreach (ScheduledFall fall in scheduledFalls)
        {
            fall.falling = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (sequenceStarted)
            return;

        if (!other.gameObject.CompareTag("Player"))
            return;

        sequenceStarted = true;
        sequenceStartTime = TimeManager.Instance.MasterSource.TotalTime;

        obstaclesManager.NotifyTriggerdFalls(this);
    }

    void Update()
    {
        if (sequenceStarted && !sequenceEnded)
        {
            float currentTime = TimeManager.Instance.MasterSource.TotalTime;
            
            // allFallen is read before this frame's updates, so the sequence ends on the frame
            // after the last obstacle is handed over. Example: delays 0 and 1.5 send the first
            // obstacle at once and the second 1.5 s later, and the sequence ends on the next
            // frame.
            bool allFallen = true;
            foreach (ScheduledFall fall in scheduledFalls)
            {
                allFallen &= fall.falling;
                
                if (fall.falling)
                {
                    continue;
                }
                
                if (currentTime >= (sequenceStartTime + fall.delay))
                {
                    Debug.Log("addo" + fall.obstacle.name);
                    obstaclesManager.AddFallingObstacle(fall.obstacle, fall.fallInSeconds);
                    fall.falling = true;
                }
            }

            if (allFallen)
            {
                sequenceEnded = true;

            }
        }
    }
}
