/*
 * Camera for the super-run state: follows the player at fixed world-space offsets and, while the
 * player's kinematics report being on the ground, adds a small roll wobble about the camera's own
 * forward axis.
 */
using UnityEngine;

public class SuperRunCamera : MonoBehaviour {

	public GameObject player;
	protected Vector3 toPlayerAtStart;
	protected float stateEnterTime;
	public Vector3 sourceOffset = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 targetOffset = new Vector3(0.0f, 0.0f, 0.0f);
	protected PlayerKinematics kinematics;

	void Awake () {
		kinematics = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerKinematics>();
	}

	public void OnSuperRunCameraEnter(float time) {
		Debug.Log("super run camera enter");
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;

	}

	public void OnSuperRunCameraExec(float time) {
		float t = TimeManager.Instance.MasterSource.TotalTime;

		float wobbleAmplitude = 0.9f;
		float wobbleFrequency = 26.0f;

		// Uses absolute time t, not the time since the state began. With amplitude 0.9 degrees and
		// 26 rad/s, the roll cycles about 4.1 times per second.
		float zAngle = wobbleAmplitude * Mathf.Sin(t * wobbleFrequency);

		transform.position = player.transform.position + sourceOffset ;
		transform.LookAt (player.transform.position + targetOffset, Vector3.up);

		if (kinematics.IsOnGround) {
			// Multiplying on the right rolls about the camera's local forward axis; LookAt has
			// just reset the rotation, so the roll does not build up between calls.
			transform.rotation *= Quaternion.AngleAxis(zAngle, Vector3.forward);
		}
	}

	public void OnSuperRunCameraExit(float time) {
		Debug.Log("suepr run exit");
	}
}
