/*
 * Places the camera for obstacle sections: each exec call reads the camera manager's current
 * obstacle sub-state, picks that obstacle's pair of inspector offsets, puts the camera at the
 * player plus the source offset and shake noise, and aims it at the player plus the target offset.
 * A shake begun by StartShakeCamera advances inside the exec calls until its duration passes on
 * the master time source, then clears itself. Start must run first so cameraManager is set.
 */
using UnityEngine;
using DALTETEC.Math;


public class ObstaclesCamera : MonoBehaviour {

	public GameObject player;
	protected AC2_CameraManager cameraManager;
	protected Vector3 toPlayerAtStart;
	protected float prevFixedDeltaTime;
	protected float bigAirAngle;
	
	public Vector3 sourceBarbedWireOffset = new Vector3 (0.0f, 0.0f, 0.0f);
	public Vector3 targetBarbedWireOffset = new Vector3 (0.0f, 0.0f, 0.0f);
	public Vector3 sourceBalanceBarOffset = new Vector3 (0.0f, 0.0f, 0.0f);
	public Vector3 targetBalanceBarOffset = new Vector3 (0.0f, 0.0f, 0.0f);
	public Vector3 sourceLadderStairOffset = new Vector3 (0.0f, 0.0f, 0.0f);
	public Vector3 targetLadderStairOffset = new Vector3 (0.0f, 0.0f, 0.0f);
	public Vector3 sourceFlagPoleOffset = new Vector3 (0.0f, 0.0f, 0.0f);
	public Vector3 targetFlagPoleOffset = new Vector3 (0.0f, 0.0f, 0.0f);


	/// <summary>
	/// Working offsets copied from one per-obstacle pair; they keep their last values when the
	/// sub-state matches no case.
	/// </summary>
	protected Vector3 sourceOffset = new Vector3(0.0f, 0.0f, 0.0f);
	protected Vector3 targetOffset = new Vector3(0.0f, 0.0f, 0.0f);

	protected bool shakeCameraActive = false;
	protected float shakeStartTime;
	protected FollowCharacter.ShakeData currentShakeData;

	protected Vector3 noise = DALTETECVector3.zero;
	protected float noiseStrength;
	protected float noiseStrengthVel;
	protected float noiseTarget;

	
	void Start () {
		cameraManager = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<AC2_CameraManager> ();
	}

	/// <summary>
	/// Performs the same selection that OnObstaclesCameraExec repeats on every call.
	/// </summary>
	public void InitializeCamera(){
		switch (cameraManager.currentObstacleCam) {
		case AC2_CameraManager.SubCamStates.barbedWire:
			sourceOffset = sourceBarbedWireOffset;
			targetOffset = targetBarbedWireOffset;
			break;
		case AC2_CameraManager.SubCamStates.balanceBar:
			sourceOffset = sourceBalanceBarOffset;
			targetOffset = targetBalanceBarOffset;
			break;
		case AC2_CameraManager.SubCamStates.ladderStair:
			sourceOffset = sourceLadderStairOffset;
			targetOffset = targetLadderStairOffset;
			break;
		case AC2_CameraManager.SubCamStates.flagPole:
			sourceOffset = sourceFlagPoleOffset;
			targetOffset = targetFlagPoleOffset;
			break;
		default:
			break;
		}
	}

	public void OnObstaclesCameraEnter(float time) {
		Debug.Log("Obstacle Camera enter "+cameraManager.currentObstacleCam);
	}
	
	public void OnObstaclesCameraExec(float time) {
		// The shake advances by the physics step size; the time argument is not read.
		float dt = Time.fixedDeltaTime;

		switch (cameraManager.currentObstacleCam) {
		case AC2_CameraManager.SubCamStates.barbedWire:
			sourceOffset = sourceBarbedWireOffset;
			targetOffset = targetBarbedWireOffset;
			break;
		case AC2_CameraManager.SubCamStates.balanceBar:
			sourceOffset = sourceBalanceBarOffset;
			targetOffset = targetBalanceBarOffset;
			break;
		case AC2_CameraManager.SubCamStates.ladderStair:
			sourceOffset = sourceLadderStairOffset;
			targetOffset = targetLadderStairOffset;
			break;
		case AC2_CameraManager.SubCamStates.flagPole:
			sourceOffset = sourceFlagPoleOffset;
			targetOffset = targetFlagPoleOffset;
			break;
		default:
			break;
		}

		// Outside a shake noise and noiseStrength are both zero, so this is the plain source
		// offset.
		transform.position = player.transform.position + sourceOffset + noise * noiseStrength;
		transform.LookAt (player.transform.position + targetOffset, Vector3.up);

		if (shakeCameraActive) {
			ShakeCamera (dt);
		}
		
	}
	
	public void OnObstaclesCameraExit(float time) {
		
	}

	void StartShakeCamera(FollowCharacter.ShakeData sData) {
		// A request while a shake runs is ignored rather than restarting or replacing it.
		if (!shakeCameraActive) {
			currentShakeData = sData;
			shakeStartTime = TimeManager.Instance.MasterSource.TotalTime;
			shakeCameraActive = true;
		}
	}

	void ShakeCamera(float deltaTime) {
		// random noise
		if (TimeManager.Instance.MasterSource.TotalTime - shakeStartTime < currentShakeData.duration) {
			if (currentShakeData.smoothTime > 0) {
				// Eases strength toward the requested noise over about smoothTime, with change
				// capped at 300 per second; a smoothTime of zero or less jumps straight to it.
				noiseStrength = Mathf.SmoothDamp (noiseStrength, currentShakeData.noise,
			                                ref noiseStrengthVel, currentShakeData.smoothTime, 300.0f, deltaTime);
			} else {
				noiseStrength = currentShakeData.noise;
			}
						
			if (noiseStrength > 0f) {
				Vector3 sample = Random.onUnitSphere;
				// Moves noise dt times 8 of the way toward a fresh random unit vector; with a 0.02
				// s step that is 16 percent, so the offset drifts instead of jumping.
				noise += (sample - noise) * deltaTime * 8f;
			} else {
				noise = DALTETECVector3.zero;
			}
		}
				
		// end shake camera
		if (TimeManager.Instance.MasterSource.TotalTime - shakeStartTime >= currentShakeData.duration) {
			StopShakeCamera ();
		}
	}

	void StopShakeCamera() {
		currentShakeData = new FollowCharacter.ShakeData(0, 0, 0);
		// clear the noise data
		noiseStrength = 0;
		noise = Vector3.zero;
		shakeCameraActive = false;

	}
}
