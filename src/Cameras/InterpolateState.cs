using UnityEngine;

/// <summary>
/// The interpolate camera state: over InterpolateInTime it blends the camera from the pose it had
/// on entering into the pose the next state gives it, then enters NextStateId.
/// </summary>
public class InterpolateState : MonoBehaviour
{
	public int NextStateId;
	public float InterpolateInTime;

	protected FiniteStateMachine camFsm;
	protected Vector3 startPosition;
	protected Quaternion startRotation;
	protected float enterTime;

	void Awake()
	{
		camFsm = gameObject.GetComponent<FiniteStateMachine>();
	}

	public void OnInterpolateCameraEnter(float time)
	{
		startPosition = transform.position;
		startRotation = transform.rotation;
		enterTime = time;
	}

	public void OnInterpolateCameraExec(float time)
	{
		float t = InterpolateInTime > 0.0f ? (time - enterTime) / InterpolateInTime : 1.0f;
		if (t >= 1.0f)
		{
			camFsm.State = NextStateId;
			return;
		}

		// The next state places the camera as it would, then the pose is blended from the start.
		gameObject.SendMessage("On" + camFsm.stateNames[NextStateId] + "Exec", time, SendMessageOptions.DontRequireReceiver);
		transform.position = Vector3.Lerp(startPosition, transform.position, t);
		transform.rotation = Quaternion.Slerp(startRotation, transform.rotation, t);
	}

	public void OnInterpolateCameraExit(float time)
	{
	}
}
