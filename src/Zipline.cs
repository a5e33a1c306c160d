/*
 * Carries a zipline handle from startTr toward endTr. The start child trigger broadcasts
 * OnStartZipline, records the start time and sets the speed to 3. It also starts the particles,
 * camera shake and pulley sound. FixedUpdate advances and tilts the handle from the player's
 * balance value. The ride ends at the end trigger or when the balance reaches 1 either way.
 * OnReset restores the handle pose and clears speed and particles.
 */
using UnityEngine;

public class Zipline : MonoBehaviour 
{
  	protected GameObject playerRef;
	
	public float zipSpeed;
	
	protected BalanceController balanceController;
	
	protected Vector3 zipLineDirection;
	
	protected GameObject cameraRef;
  
	protected Vector3 handleStartPosition;
	protected Quaternion handleStartRotation;
	
	public Transform startTr;
	public Transform endTr;
	public Transform handleTr;
	public ParticleSystem sparkles;
	public ParticleSystem flames;
	
	public AudioSource handlerSource;
	public AudioClip pulleySound;
	
	
	/// <summary>
	/// A value of -1 means idle; FixedUpdate moves the handle only while this is positive.
	/// </summary>
	protected float zipLineStartTime = -1;

	protected float zipSpeedBase = 5.0f;

	
	void OnChildTriggerEnter(SimpleTrigger.TriggerData triggerData)
	{
		if(!triggerData.other.name.Contains("PlayerGO")) return;
		
		if(triggerData.triggerName.Contains("start"))
		{
			Debug.Log("START ZIPLINE");
			LevelRoot.Instance.BroadcastMessage("OnStartZipline", handleTr);
			zipLineStartTime = TimeManager.Instance.MasterSource.TotalTime;
			zipSpeed = 3.0f;
			sparkles.Play();
			flames.Play();
			
			FollowCharacter.ShakeData shakeData = new FollowCharacter.ShakeData(5f, 0.05f, 0.1f);
			cameraRef.SendMessage("StartShakeCamera", shakeData);
			if (handlerSource != null)
			{
				SoundsManager.Instance.PlaySource(handlerSource);
			}

		}
		
		// Finishes even if no ride was started.
		if(triggerData.triggerName.Contains("end"))
		{
			FinishZipLine();

		}
		
		
	}
	   
	void  OnReset(){
		zipLineStartTime = -1;
		zipSpeed = 0;
		sparkles.Stop();
		flames.Stop();
		
		handleTr.position = handleStartPosition;
		handleTr.localRotation = handleStartRotation;
	}
	
	
	void FinishZipLine()
	{
		LevelRoot.Instance.BroadcastMessage("OnFinishZipline");
		sparkles.Stop();
		flames.Stop();
		cameraRef.SendMessage("StopShakeCamera");
		
		// Stops the movement but leaves the handle where it is; only OnReset moves it back.
		zipLineStartTime = -1;
		
		if (handlerSource != null)
		{
			handlerSource.Stop();
		}
	}
	
	
	void Awake()
	{
		playerRef = GameObject.FindGameObjectWithTag("Player");
		cameraRef = GameObject.FindGameObjectWithTag("MainCamera");
		balanceController = playerRef.GetComponent<BalanceController>();
		
		zipLineDirection = endTr.position - startTr.position;
		zipLineDirection.Normalize();
		
		handleStartPosition = handleTr.position;
		handleStartRotation = handleTr.localRotation;
		
		handlerSource.clip = pulleySound;
		handlerSource.volume = 1.0f;
		handlerSource.loop = true;
		handlerSource.playOnAwake = false;
	
	}
	
	void Start()
	{
	}
	
	void FixedUpdate()
	{	
		float dt = Time.fixedDeltaTime;
		float time = TimeManager.Instance.MasterSource.TotalTime;
		
		if(zipLineStartTime > 0 && time >= zipLineStartTime)
		{
			
			//speed
			float balance = balanceController.BalanceValue;
			
				// Below the base of 5, speed climbs at 5 units per second, so starting from 3 it
				// takes 0.4 seconds to reach 5.
				if(zipSpeed < zipSpeedBase)
				{
					zipSpeed = Mathf.MoveTowards(zipSpeed, zipSpeedBase, 5.0f * dt);

				}
				else
				{
					// Above the base, the target speed grows with steadiness: balance 0 aims for
					// 15 and balance 0.5 aims for 10, approached at 10 units per second.
					float acelSpeed = zipSpeedBase + (1.0f - Mathf.Abs(balance)) * 10.0f;
				
					zipSpeed = Mathf.MoveTowards(zipSpeed, acelSpeed, 10.0f * dt);
				}

			
			//position
            handleTr.position += zipLineDirection * zipSpeed * dt;
			
			//rotation
			float rot = balance * -10f;
			// Tilts the handle from its start pose up to 10 degrees against the balance value.
			handleTr.localRotation = Quaternion.Euler(0f,0f, rot ) * handleStartRotation;
			
			// Reaching full imbalance either way ends the ride.
			if(Mathf.Abs(balance) >= 1.0f)
			{
				FinishZipLine();
			}
		}
	}

}
