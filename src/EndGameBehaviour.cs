/*
 * Ends the level when a collider whose object name equals the Player-tagged object's name enters
 * this trigger, broadcasting OnFinished from the level root.
 */
using UnityEngine;

public class EndGameBehaviour : MonoBehaviour
{
	protected GameObject player;
	protected PlayerKinematics playerKin;
	protected AC2_CameraManager cameraManager;

	void Start () {	
		this.player = GameObject.FindGameObjectWithTag("Player");
		this.playerKin = this.player.GetComponent<PlayerKinematics>();
		this.cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AC2_CameraManager>();
	}

	void OnTriggerEnter(Collider other) {
		// The match is by name only, so any object sharing that name triggers it too.
		if (other.gameObject.name == player.name) {

			Debug.Log ("Fine Livello!!");
			LevelRoot.Instance.BroadcastMessage("OnFinished");
		}
	}
}
