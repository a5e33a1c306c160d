/*
 * On each Exec step the pivot eases toward the player, and the camera offsets blend from the pair
 * they left toward the pair they are heading to. An optional shake then adds smoothed random noise
 * before the camera is placed and aimed. BlendTo is the single entry point for every offset
 * change; the zip line, liana, grab rope, ground and restore handlers only choose the target pair
 * and the duration. Enter and OnReset snap the pivot to the player, and OnReset also drops any
 * blend and shake.
 */
using UnityEngine;

/// <summary>
/// The follow camera state: the camera sits at the player's pivot plus sourceOffset and looks at
/// the pivot plus targetOffset, from behind and above. Obstacles and ground properties blend the
/// offsets to their own and back; a shake adds noise to the position.
/// </summary>
public class FollowCharacter : MonoBehaviour
{
	public class ShakeData
	{
		public float duration;
		public float noise;
		public float smoothTime;

		public ShakeData(float _duration, float _noise, float _smoothTime)
		{
			duration = _duration;
			noise = _noise;
			smoothTime = _smoothTime;
		}
	}

	public GameObject player;
	public Vector3 sourceOffset = new Vector3(0.0f, 2.5f, -4.5f);
	public Vector3 targetOffset = new Vector3(0.0f, 1.5f, 0.0f);
	public Vector3 zipLineSourceOffset = new Vector3(2.5f, 0.5f, -4.0f);
	public Vector3 zipLineTargetOffset = new Vector3(0.0f, 0.0f, 2.0f);
	public Vector3 lianaSourceOffset = new Vector3(3.0f, 1.0f, -3.0f);
	public Vector3 lianaTargetOffset = new Vector3(0.0f, 0.0f, 1.0f);
	public Vector3 grabRopeSourceOffset = new Vector3(3.0f, 0.0f, -3.5f);
	public Vector3 grabRopeTargetOffset = new Vector3(0.0f, 0.0f, 1.5f);
	public float pivotSmoothTime = 0.1f;
	public float blendTime = 1.0f;

	protected Vector3 pivot;
	protected Vector3 pivotVelocity;
	protected Vector3 fromSource, fromTarget;
	protected Vector3 toSource, toTarget;
	/// <summary>
	/// A negative value means no blend has started, which BlendProgress reads as fully blended.
	/// </summary>
	protected float blendStartTime = -1.0f;
	protected float blendDuration;

	protected ShakeData shakeData;
	protected float shakeStartTime;
	protected Vector3 noise;

	void Awake()
	{
		// from and to start equal, so the default offsets hold until the first BlendTo.
		fromSource = toSource = sourceOffset;
		fromTarget = toTarget = targetOffset;
	}

	public void OnFollowCameraEnter(float time)
	{
		OnResetPivot();
	}

	public void OnFollowCameraExec(float time)
	{
		// The smoothing and shake steps use the fixed step length, not the frame's.
		float dt = Time.fixedDeltaTime;
		// With pivotSmoothTime 0.1 the pivot trails the player by roughly a tenth of a second,
		// with no speed cap.
		pivot = Vector3.SmoothDamp(pivot, player.transform.position, ref pivotVelocity, pivotSmoothTime, Mathf.Infinity, dt);

		float t = BlendProgress(time);
		Vector3 source = Vector3.Lerp(fromSource, toSource, t);
		Vector3 target = Vector3.Lerp(fromTarget, toTarget, t);

		if (shakeData != null)
		{
			if (time - shakeStartTime < shakeData.duration)
			{
				Vector3 sample = Random.onUnitSphere * shakeData.noise;
				// With a 0.02 step and smoothTime 0.1, the noise moves a fifth of the way each
				// step toward a new random point on a sphere whose radius is noise. A smoothTime
				// of 0 uses the raw sample.
				noise = shakeData.smoothTime > 0.0f ? Vector3.Lerp(noise, sample, Mathf.Clamp01(dt / shakeData.smoothTime)) : sample;
			}
			else
			{
				StopShakeCamera();
			}
		}

		transform.position = pivot + source + noise;
		transform.LookAt(pivot + target, Vector3.up);
	}

	public void OnFollowCameraExit(float time)
	{
	}

	/// <summary>
	/// How far the offsets have moved from where they were to the wanted ones, 0 to 1.
	/// </summary>
	protected float BlendProgress(float time)
	{
		// Example: a blend started at 10 with duration 1 returns 0.25 at time 10.25 and 1 from 11
		// on. A zero or negative duration jumps straight to 1.
		return blendStartTime < 0.0f || blendDuration <= 0.0f ? 1.0f : Mathf.Clamp01((time - blendStartTime) / blendDuration);
	}

	protected void BlendTo(Vector3 source, Vector3 target, float duration)
	{
		// Blend starts are read from TimeManager's master clock, while Exec compares against the
		// time it is passed, so both must come from the same clock.
		float time = TimeManager.Instance.MasterSource.TotalTime;
		float t = BlendProgress(time);
		// Freezes the running blend where it is now, so a new target given mid-blend starts from
		// the current offsets without a jump. Example: halfway from A to B, the new blend starts
		// at the midpoint.
		fromSource = Vector3.Lerp(fromSource, toSource, t);
		fromTarget = Vector3.Lerp(fromTarget, toTarget, t);
		toSource = source;
		toTarget = target;
		blendStartTime = time;
		blendDuration = duration;
	}

	void OnResetPivot()
	{
		pivot = player.transform.position;
		pivotVelocity = Vector3.zero;
	}

	void OnZipLineCamera()
	{
		BlendTo(zipLineSourceOffset, zipLineTargetOffset, blendTime);
	}

	void OnLianaCamera()
	{
		BlendTo(lianaSourceOffset, lianaTargetOffset, blendTime);
	}

	void OnGrabRopeCamera()
	{
		BlendTo(grabRopeSourceOffset, grabRopeTargetOffset, blendTime);
	}

	void ReturnGrabRopeCamera()
	{
		RestoreDefaultCamera();
	}

	void RestoreDefaultCamera()
	{
		BlendTo(sourceOffset, targetOffset, blendTime);
	}

	void RestoreDefaultCameraFast(float time)
	{
		// Here time is the blend duration, not a moment.
		BlendTo(sourceOffset, targetOffset, time);
	}

	/// <summary>
	/// Ground properties ask for their own offsets: First is the source, Second the target.
	/// </summary>
	void InterpolateTo(DALTETEC.Core.Tuple<Vector3, Vector3> sourceTarget)
	{
		BlendTo(sourceTarget.First, sourceTarget.Second, blendTime);
	}

	void StartShakeCamera(ShakeData data)
	{
		// A new shake replaces a running one and restarts its timer, while the noise continues
		// from its current value.
		shakeData = data;
		shakeStartTime = TimeManager.Instance.MasterSource.TotalTime;
	}

	void StopShakeCamera()
	{
		shakeData = null;
		noise = Vector3.zero;
	}

	void OnReset()
	{
		StopShakeCamera();
		fromSource = toSource = sourceOffset;
		fromTarget = toTarget = targetOffset;
		// Clearing the start makes BlendProgress return 1, so the default offsets apply at once.
		blendStartTime = -1.0f;
		OnResetPivot();
	}
}
