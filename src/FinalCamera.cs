/*
 * Runs the closing camera. OnFinalCameraEnter broadcasts OnFinishedGame and arms a three-second
 * countdown. OnFinalCameraExec, called repeatedly afterward, turns the camera toward a fixed angle
 * and, when the countdown ends, starts a UI fade-out whose completion broadcasts GoToReward.
 * Source and target offsets can be blended over time by InterpolateTo and read through
 * GetSourceAndTarget. OnReset restores the defaults saved in Start.
 */
using UnityEngine;

[AddComponentMenu("Cameras/FinalCamera")]
public class FinalCamera : MonoBehaviour  {
		
	public GameObject player;
	
	protected PlayerKinematics kinematics;
	protected PlayerAnimations playerAnim;
	protected Transform playerRoot;

	Vector3 offset = Vector3.zero;
	Vector3 prevPlayerPivot = Vector3.zero;
	
	protected float lastPivotHeight;
	protected float initTime;
	
	public Vector3 sourceOffset = new Vector3(0f, 2.5f, -3.4f);
	public Vector3 targetOffset = new Vector3(0f, 1.7f, 0f);
	
	public float heightStep = 1f;
	
	public float heightSmoothing = 4f;
	public float heightSmoothing2 = 40f;
	
	protected float heightVelocity = 0;
	
	public float offsetSmoothing = 1f;
	
	public float horizontalOffset = 0.75f;
	public float forwardOffset = 0.25f;
	public float backwardOffset = 0.75f;
	
	public float pivotSpeed = 12;
	
	float smoothTime = 0.1f;
	
	public float groundPlayerInterp = 0.5f;
	public float groundPlayerInterp2 = 0.25f;
	
	Vector3 defaultSourceOffset;
	Vector3 defaultTargetOffset;
	
	
	
	
	private void Start() 
	{
		kinematics = player.GetComponent<PlayerKinematics>();
	    playerAnim = player.GetComponent<PlayerAnimations>();
		lastPivotHeight = kinematics.GroundHeight;
		playerRoot = player.transform.FindChild("player/ROOT");
		
		lastSourceOffset = defaultSourceOffset = sourceOffset;
		lastTargetOffset = defaultTargetOffset = targetOffset;
	}
	
	bool interpolating;
	float t0, t1;
	Quaternion r0, r1;
	float m0, m1;
	Vector3 v0;
	
	DALTETEC.Core.Tuple<Vector3, Vector3> interpOffsets;
	
	/// <summary>
	/// Describes the source-to-target vector as a rotation plus a length ratio, so it turns and
	/// scales instead of cutting straight across. For example, lengths 2 then 3 give m1 = 1.5. If
	/// the last offsets coincide, v0 has zero length and m1 divides by zero.
	/// </summary>
	void InterpolateTo(DALTETEC.Core.Tuple<Vector3, Vector3> sourceTarget, float interpTime = 1f)
	{
		interpolating = true;
		interpOffsets = sourceTarget;
		
		t0 = TimeManager.Instance.MasterSource.TotalTime;
		t1 = t0 + interpTime;
		
		sourceOffsetAtInterpBegin = lastSourceOffset;
		v0 = lastTargetOffset - lastSourceOffset;
		
		Vector3 v1 = sourceTarget.Second - sourceTarget.First;
		
		r0 = Quaternion.identity;
		r1 = Quaternion.FromToRotation(v0, v1);
		
		m0 = 1;
		m1 = v1.magnitude / v0.magnitude;
	}
	
	float goOffgameTimer;
	
	protected void GetSourceAndTarget(out Vector3 source, out Vector3 target)
	{
		if(interpolating)
		{
			float totalTime = TimeManager.Instance.MasterSource.TotalTime;
			
			// Fraction of the interpolation elapsed in master time. Reaching 1 commits the new
			// offsets and ends interpolation, and clamping keeps this last call exactly at the end
			// pose.
			float norm = (totalTime - t0) / (t1 - t0);
			if(norm >= 1)
			{
				sourceOffset = interpOffsets.First;
				targetOffset = interpOffsets.Second;
				
				interpolating = false;
			}
			
			norm = Mathf.Clamp01(norm);
			
			Quaternion r = Quaternion.Slerp(r0, r1, norm);
			float m = m0 + (m1 - m0) * norm;
			
			source = Vector3.Lerp(sourceOffsetAtInterpBegin, interpOffsets.First, norm);
			// The target is the starting vector rotated and scaled; halfway through the example
			// above, its length is 2 × 1.25 = 2.5.
			target = source + r * v0 * m;
		}
		else
		{
			source = sourceOffset;
			target = targetOffset;
		}
	}
	
	Vector3 lastSourceOffset, sourceOffsetAtInterpBegin;
	Vector3 lastTargetOffset;
	
	
	public void OnFinalCameraEnter(float time)
	{
		Debug.Log("OnFinalCameraEnter");
		goOffgameTimer = 3f;
		LevelRoot.Instance.BroadcastMessage("OnFinishedGame");
	}
	
	public void OnFinalCameraExec(float time)
	{
		float deltaTime = Time.fixedDeltaTime;
		
		// Turns at most 0.22 degrees per call toward the fixed end angle.
		transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(-45f, -28f, 0), 0.22f);
		
		// Counts down by the fixed timestep on each call. If Exec runs before Enter, the timer is
		// still 0, so the fade starts at once.
		if(goOffgameTimer >= 0)
		{
			goOffgameTimer -= deltaTime;
			
			if(goOffgameTimer < 0)
			{
				GameObject.FindGameObjectWithTag("Interface").SendMessage("StartFade", new UIFader.FadeMessage(
					UIFader.FadeType.FadeOut, 1.5f, () => { onFadeOutCompleted(); }));
				
				// MaxValue keeps the timer non-negative from now on, so the fade and GoToReward
				// are triggered only once.
				goOffgameTimer = float.MaxValue;
			}
		}
	}
	
	private void onFadeOutCompleted()
	{
		LevelRoot.Instance.BroadcastMessage("GoToReward");
	}
	
	public void OnFinalCameraExit(float time)
	{
		
	}
	
	protected void OnReset()
	{
		Debug.Log("RESET CAM");
		interpolating = false;
		sourceOffset = defaultSourceOffset;
		targetOffset = defaultTargetOffset;
	}
}
