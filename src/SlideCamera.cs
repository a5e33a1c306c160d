/*
 * Slide camera state: each exec call places the camera at the player plus sourceOffset and aims it
 * at the player plus targetOffset, both added in world space, so the view does not turn with the
 * player.
 */
using UnityEngine;

public class SlideCamera : MonoBehaviour {
	
	public GameObject player;
	protected Vector3 toPlayerAtStart;
	protected float prevFixedDeltaTime;
	protected float bigAirAngle;
	
	public Vector3 sourceOffset = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 targetOffset = new Vector3(0.0f, 0.0f, 0.0f);
	
	void Awake () {
		
	}
	
	public void OnSlideCameraEnter(float time) {
		Debug.Log("slide camera enter");
	}
	
	public void OnSlideCameraExec(float time) {
		transform.position = player.transform.position + sourceOffset;
		transform.LookAt(player.transform.position + targetOffset, Vector3.up);
		
	}
	
	public void OnSlideCameraExit(float time) {
		
	}
}
