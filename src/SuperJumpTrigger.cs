/*
 * Broadcasts OnSuperJumpTrigger from the level root when a Player-tagged object enters the
 * trigger.
 */
using UnityEngine;

public class SuperJumpTrigger : MonoBehaviour 
{
	void OnTriggerEnter(Collider other)
	{
        Debug.Log("SUPER JUMP TRIGGER");
		if (other.tag != "Player" )
			return;

        LevelRoot.Instance.BroadcastMessage("OnSuperJumpTrigger");

		return;

	}

	void Awake()
	{
	}

	void Start () 
	{
	}

	void Update ()
	{
	}
}
