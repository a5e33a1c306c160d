/*
 * Slides a rope handle in a straight line from startTr toward endTr, pushed by the player's
 * pumping. Child triggers drive it: "start" broadcasts OnStartGrabRope and records the start time,
 * which arms FixedUpdate. "end" finishes the ride and "camera" returns the camera. A startTime of
 * -1 means idle. Finishing broadcasts OnFinishGrabRope, then OnReset puts the handle back in its
 * Awake pose and disarms.
 */
using UnityEngine;

public class GrabRope :MonoBehaviour
{
  	protected GameObject playerRef;

	protected Vector3 direction;
	
	protected GameObject cameraRef;
  
	protected Vector3 handleStartPosition;
	protected Quaternion handleStartRotation;
	
	public Transform startTr;
	public Transform endTr;
	public Transform handleTr;
	protected float startTime = -1;
	protected PlayerInputs inputs;
	
	void OnChildTriggerEnter(SimpleTrigger.TriggerData triggerData)
	{
		if(!triggerData.other.name.Contains("PlayerGO")) return;
		
		if(triggerData.triggerName.Contains("start"))
		{
			LevelRoot.Instance.BroadcastMessage("OnStartGrabRope", handleTr);
			startTime = TimeManager.Instance.MasterSource.TotalTime;

		}
		
		// The end and camera triggers are ignored unless a ride has started.
		if(triggerData.triggerName.Contains("end") && startTime > 0)
		{
			FinishGrabLine();
		}
		if(triggerData.triggerName.Contains("camera") && startTime > 0)
		{
			cameraRef.SendMessage("ReturnGrabRopeCamera");
		}
	}
	   
	void  OnReset(){
		startTime = -1;
		handleTr.position = handleStartPosition;
		handleTr.localRotation = handleStartRotation;
	}
	
	void FinishGrabLine()
	{
		LevelRoot.Instance.BroadcastMessage("OnFinishGrabRope");
		OnReset();
	}
	
	
	void ArmEnergyEnded()
	{
		Debug.Log("arm energy ended grab rope");
		// Ignored when no ride is running.
		if(startTime < 0) return;
		FinishGrabLine();
	}

	void Awake()
	{
		playerRef = GameObject.FindGameObjectWithTag("Player");
		cameraRef = GameObject.FindGameObjectWithTag("MainCamera");
		inputs = playerRef.GetComponent<PlayerInputs>();
		
		// The unit direction is fixed once in Awake, so moving startTr or endTr later has no
		// effect.
		direction = endTr.position - startTr.position;
		direction.Normalize();
		
		handleStartPosition = handleTr.position;
		handleStartRotation = handleTr.localRotation;

	}
	
	void Start()
	{	
	}
	
	void FixedUpdate()
	{	
		float dt = Time.fixedDeltaTime;
		float time = TimeManager.Instance.MasterSource.TotalTime;
		
		if(startTime < 0)
		{
		
			return;
		}
		
		float pweight = inputs.PumpValue;
	    // Speed scales with pump input and never drops below 0.186: PumpValue 0.5 gives 1.11 units
	    // per second, while 0.05 is raised to 0.186.
	    float speed = pweight * 2.22f;	//basic speed
		const float baseSpeed = 0.186f;
        speed = Mathf.Max(baseSpeed, speed);
        // Weak input stops the handle only when the last pump was more than 0.2 seconds ago.
        bool stopPump = pweight < baseSpeed && time - inputs.LastPumpTime > 0.2f;
        if(stopPump)
        	speed = 0.0f;
	    // The handle keeps moving until the end trigger or ArmEnergyEnded finishes the ride.
	    handleTr.position += direction * speed  * dt;        //velocity
		
	}
}
