/*
 * Broadcasts OnRespawnTrigger from the level root when a Player-tagged object enters the trigger.
 */
using UnityEngine;

public class RespawnTrigger : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
        if (other.gameObject.tag == "Player")
        {
            Debug.Log("RESP TRIGGER");
            LevelRoot.Instance.BroadcastMessage("OnRespawnTrigger");
        }
	}
}
