/*
 * Camera-state hooks for respawn: entering records the master time and broadcasts OnRespawn from
 * the level root, and exit puts the recorded time back to -1.
 */
using UnityEngine;

public class RespawnCamera : MonoBehaviour {
	protected float stateEnterTime = -1.0f;
	
	void Awake () {
		
	}
	
	void Start () {
		
	}
	
	public void OnRespawnCameraEnter(float time) {
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		LevelRoot.Instance.BroadcastMessage("OnRespawn");
	}
	
	public void OnRespawnCameraExec(float time) {
		
	}
	
	public void OnRespawnCameraExit(float time) {
		stateEnterTime = -1.0f;
	}
}
