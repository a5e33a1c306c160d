/*
 * Orbits the player in slow motion during a trick. Entering slows master time and the physics
 * step, queues timed interpolation effects, enables depth of field and records a 3.9-long start
 * vector from the camera toward the player. Each exec call turns that vector about the vertical
 * axis up to 360 degrees and broadcasts OnEndTrickCamera once at 350; exit restores time and
 * clears the effects.
 */
using UnityEngine;

public class TrickCamera : MonoBehaviour {

	public GameObject player;
	protected Vector3 toPlayerAtStart;
	protected float prevFixedDeltaTime;
	protected float bigAirAngle;
	protected bool actionTaken = false;
	protected bool actionTakenTwo = false;
	protected float yExtra = 0.0f;
	private InterpolatedTimeEffects interpTimeEffects;
	protected AC2_SoundsManager soundsManager;
	protected DepthOfField depthOfField;
	// Use this for initialization
	void Awake () {
		interpTimeEffects = this.gameObject.GetComponent<InterpolatedTimeEffects>();
		soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AC2_SoundsManager>();
		depthOfField = this.gameObject.GetComponent<DepthOfField>();
		// Depth of field focuses on the player's player/ROOT child and stays off until the trick
		// starts.
		depthOfField.focalPoint = GameObject.FindGameObjectWithTag("Player").transform.FindChild("player/ROOT");
		depthOfField.enabled = false;
	}

	public void OnTrickCameraEnter(float time) {
		Debug.Log("trick camera enter");
		depthOfField.enabled = true;
		prevFixedDeltaTime = Time.fixedDeltaTime;
		TimeManager.Instance.MasterSource.TimeMultiplier = 0.8f;
		// The step is saved before scaling so exit can restore it; a 0.02 s step becomes 0.016 s.
		Time.fixedDeltaTime *= 0.8f;
		interpTimeEffects.AddInterpEffect(0.6f, 0.8f, 0.1f);
		interpTimeEffects.AddInterpEffect(1.8f, 0.1f, 0.1f);
		interpTimeEffects.AddInterpEffect(2.0f, 0.1f, 1.2f);
		
		Vector3 toPlayer = player.transform.position + new Vector3(0.0f, -2.5f, 0.0f);
		Vector3 fromCamera = this.transform.position + new Vector3(0.0f, -2.5f, 0.0f);
		// Lifts the camera point one unit above the player point, so the start vector tilts
		// downward before normalizing.
		fromCamera.y = toPlayer.y + 1.0f;
		toPlayerAtStart = toPlayer - fromCamera;
		toPlayerAtStart = toPlayerAtStart.normalized * 3.9f;
		bigAirAngle = 0.0f;
		yExtra = 0.0f;
		actionTaken = false;
		actionTakenTwo = false;
	}
	
	public void OnTrickCameraExec(float time) {
		float dt = Time.fixedDeltaTime;
		
		float rotSpeed = 400.0f;
		// At 400 degrees per unit of summed step time the full sweep takes 0.9; at multipliers of
		// 0.1 or less it slows to 300.
		if (TimeManager.Instance.MasterSource.TimeMultiplier <= 0.1f) {
			rotSpeed = 300.0f;
		}
		
		bigAirAngle += dt * rotSpeed;
		bigAirAngle = Mathf.Clamp(bigAirAngle, 0.0f, 360.0f);
		
		Quaternion rot = Quaternion.AngleAxis(-bigAirAngle, Vector3.up);
		Vector3 toPlayerRot = rot * toPlayerAtStart;
		
		// Past 300 degrees the camera rises and the music fade-in is requested once; before that
		// yExtra falls at the same rate.
		if (bigAirAngle > 300.0f) {
			yExtra += dt * 2.0f;
			
			if (!actionTakenTwo) {
				soundsManager.SendMessage("FadeInMusic", 2.0f);
				actionTakenTwo = true;
			}
		}
		else {
			yExtra -= dt * 2.0f;
		}
		
		transform.position = player.transform.position - toPlayerRot + new Vector3(0.0f, yExtra, 0.0f);
		transform.LookAt(player.transform.position + new Vector3(0.0f, 0.65f, 0.0f), Vector3.up);
		
		// actionTaken keeps this to one broadcast, since the clamp holds the angle at 360 on later
		// calls.
		if (bigAirAngle >= 350.0f && !actionTaken) {
			LevelRoot.Instance.BroadcastMessage("OnEndTrickCamera");
			depthOfField.enabled = false;
			actionTaken = true;
		}
	}
	
	public void OnTrickCameraExit(float time) {
		TimeManager.Instance.MasterSource.TimeMultiplier = 1.0f;
		Time.fixedDeltaTime = prevFixedDeltaTime;
		interpTimeEffects.RemoveAllInterpEffects();
	}
}
