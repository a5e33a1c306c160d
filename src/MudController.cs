/*
 * Each frame, casts a ray straight up from the object's feet against the mask layers, and counts a
 * nearest hit farther than 0.03 and under 1.5 units away as being in mud, with that distance as
 * the depth. Entering mud deals a one-time 10-point health hit, shows the mud overlay, plays a
 * sound, shakes the camera and spawns an effect. Staying in mud then deals 2 points and a lighter
 * shake each time more than 0.5 seconds of master time pass. Leaving clears the start time, and
 * all checks stop once the game is over.
 */
using UnityEngine;

public class MudController : MonoBehaviour
{
	public bool inMud = false;
	
	public float howDeepInMud = 0f;

	public bool IsInMud
	{
		get { return inMud; }
	}
	
	public float HowDeepInMud
	{
		get { return howDeepInMud; }
	}

	public float TotalTimeInMud
	{
		get
		{
			// A negative start time means not in mud, so no time has built up.
			if( lastMudStartTime < 0f )
			{
				return 0f;
			}
			
			return TimeManager.Instance.MasterSource.TotalTime - lastMudStartTime;
		}
	}

	/// <summary>
	/// -1 marks no current stay in mud; it is set on entry and cleared on exit.
	/// </summary>
	protected float lastMudStartTime = -1f;
	
	protected float lastMudDamageTime = -1f;

	protected Vector3 footOffset = new Vector3( 0.0f, 0.0f, 0.0f );
	
	protected HealthManager healthManager = null;
	
	protected AC2_Interface interfaces = null;
	
	protected GameObject cameraRef = null;

	protected PlayerAnimations playerAnim = null;
	
	protected AC2_GameManager gameManager = null;
	
	public LayerMask mask;
	public GameObject mudFx;

	/// <summary>
	/// The damage timer needs no reset here because entering mud sets it again.
	/// </summary>
	private void OnReset()
	{
		howDeepInMud = 0f;
		inMud = false;
		
		lastMudStartTime = -1f;
	}
	
	//	Use this for initialization
	void Start ()
	{
		// get the interface
		interfaces = GameObject.FindGameObjectWithTag( "Interface" ).GetComponent<AC2_Interface>();
		gameManager = GameObject.FindGameObjectWithTag( "GameManagers" ).GetComponent<AC2_GameManager>();

		//	Get a handle to the health manager
		healthManager = transform.GetComponent<HealthManager>();

		//	Grab a handle to the main camera
		cameraRef = GameObject.FindGameObjectWithTag("MainCamera");

		playerAnim = transform.GetComponent<PlayerAnimations>();
	}
	
	//	Update is called once per frame
	void Update ()
	{
        	// Once the game is over, mud state stays frozen at its last values.
        	if(gameManager.GameOverType != AC2_GameManager.GameOverTypes.None)
			return;
		
		Vector3 rayStart = transform.position + footOffset;
		
		float distRay = 1.5f;
		
		float curTime = TimeManager.Instance.MasterSource.TotalTime;
		
		// The ray points upward, so a hit's distance is how far the mud surface lies above the
		// feet.
		RaycastHit[] hits = Physics.RaycastAll( new Ray( rayStart, Vector3.up ), distRay, mask );

		RaycastHit closestMudHit = new RaycastHit();
		closestMudHit.distance = float.MaxValue;
		bool foundHit = false;
		
		// Keep the nearest hit inside the ray length.
		foreach( RaycastHit hit in hits )
		{
			//	ignore non-collisions and choose the lesser
			if( hit.distance < distRay &&
			    hit.distance < closestMudHit.distance )
			{
				closestMudHit = hit;
				foundHit = true;
			}
		}
		
		// Hits within 0.03 count as standing on the surface, not sunk into it.
		if (foundHit)
			inMud = closestMudHit.distance > 0.03f;
		else
			inMud = false;
		
		if (inMud)
		{
			if (lastMudStartTime < 0f)
			{
				lastMudStartTime = curTime;
				lastMudDamageTime = lastMudStartTime;
				
				Debug.Log("START MUD");
				
				healthManager.SendMessage("NotifyHealthChanged", -10f);
				
				interfaces.SendMessage("ShowMud", 0.5f);

				gameObject.SendMessage("PlayPlayerSound", PlayerSounds.PlayerSoundType.landingMud);

				//	kick the camera back so we get a sense of the fall
				FollowCharacter.ShakeData shakeData =
					new FollowCharacter.ShakeData(0.2f, 0.15f, 0.1f);
				cameraRef.SendMessage("StartShakeCamera", shakeData);
				
				// The effect goes 0.2 above the mud object's pivot height, not above the hit
				// point.
				PlayMudFx(new Vector3(gameObject.transform.position.x, closestMudHit.transform.position.y + 0.2f, gameObject.transform.position.z));
			}
			else
			{
				// Example: if mud started at 10.0, the next damage lands on the first frame after
				// 10.5.
				if ((curTime - lastMudDamageTime) > 0.5f)
				{
					healthManager.SendMessage("NotifyHealthChanged", -2f);
					
					lastMudDamageTime = curTime;
					
					//	kick the camera back so we get a sense of the fall
					FollowCharacter.ShakeData shakeData =
						new FollowCharacter.ShakeData(0.2f, 0.1f, 0.1f);
					cameraRef.SendMessage("StartShakeCamera", shakeData);

					interfaces.SendMessage("ShowMud", 0.1f);

					if (!playerAnim.isPlayingIdle)
						PlayMudFx(new Vector3(gameObject.transform.position.x, closestMudHit.transform.position.y + 0.2f, gameObject.transform.position.z));
				}
			}

			howDeepInMud = closestMudHit.distance;
		}
		else
		{
			lastMudStartTime = -1f;
			
			howDeepInMud = 0f;
		}
	}
	
	void PlayMudFx( Vector3 fXpos )
	{
		if( null != mudFx )
		{
			Transform fxTransform = ( GameObject.Instantiate( mudFx ) as GameObject ).transform;
			fxTransform.position = fXpos;
			// Each spawned effect removes itself after 5 seconds.
			GameObject.Destroy( fxTransform.gameObject, 5f );
		}
	}
}
