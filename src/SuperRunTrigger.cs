/*
 * Broadcasts OnSuperRunTrigger from the level root when a Player-tagged object enters the trigger.
 */
using UnityEngine;

public class SuperRunTrigger : MonoBehaviour {

	void OnTriggerEnter(Collider other)
	{
        Debug.Log("SUPER TRIGGER");
		if (other.tag != "Player")
			return;

        LevelRoot.Instance.BroadcastMessage("OnSuperRunTrigger");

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
