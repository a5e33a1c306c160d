/*
 * Marks the start or end of a slide. When the player enters, it broadcasts OnSlideTrigger with
 * isStart, unless the player is already in that state: sliding for a start trigger, or not sliding
 * for an end trigger.
 */
using UnityEngine;

public class SlideTrigger : MonoBehaviour
{
    protected PlayerKinematics kinematics;
    public bool isStart = true;
    void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Player")
            return;

        Debug.Log("SLIDE TRIGGER" + other.name);
        if ((isStart && kinematics.IsSliding) || (!isStart && !kinematics.IsSliding))
            return;

        LevelRoot.Instance.BroadcastMessage("OnSlideTrigger", isStart);
    }

    void Awake()
    {
        kinematics = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerKinematics>();
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
