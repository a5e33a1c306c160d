/*
 * Broadcasts OnSlidingBorderHit from the level root when the player enters.
 */
using UnityEngine;

public class SlideBorder : MonoBehaviour {

	void OnTriggerEnter(Collider other)
	{
		if (other.tag != "Player")
			return;

		LevelRoot.Instance.BroadcastMessage("OnSlidingBorderHit");
		return;

	}
}
