/*
 * Eases this transform out of a given start pose. While lerpTime is between 0 and 1, FixedUpdate
 * blends from that pose toward the transform's current pose, advancing lerpTime by master delta
 * time times interpSpeed.
 */
using UnityEngine;

public class CameraInterpolator : MonoBehaviour
{
	Vector3 startPosition;
	Quaternion startRotation;
	
	float interpSpeed;
	
	float lerpTime = -1f; // magic that marks we are not lerping
	
	public void StartInterpolation(Vector3 _startPosition,Quaternion _startRotation,float _interpSpeed)
	{
		startPosition=_startPosition;
		startRotation=_startRotation;
		lerpTime=0.0f;
		
		interpSpeed = _interpSpeed;
	}
	
	void ResetRace()
	{
		lerpTime = - 1f;
	}
	
	void OnReset()
	{
		lerpTime = -1f;
	}
	
	void FixedUpdate()
	{
		if (lerpTime < 0) return; // not lerping!
		
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		
		// With interpSpeed 2 and a 0.02 s step, lerpTime gains 0.04 per step and reaches 1 after
		// 25 steps.
		lerpTime += deltaTime*this.interpSpeed;
		
		lerpTime = Mathf.Clamp(lerpTime, 0f, 1f);   // Clamp the lerpTime to avoid overshooting
		
		transform.rotation = Quaternion.Lerp(startRotation, transform.rotation,lerpTime);
		transform.position = Vector3.Lerp(startPosition, transform.position,lerpTime);
		
		if(lerpTime>=1.0f)lerpTime = -1f;

		
	}
}
