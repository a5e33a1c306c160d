using UnityEngine;

/// <summary>
/// For catapults and other situations that the player has to be in the next door zone and need to get
/// the animations to be play too. NEED a box trigger.
/// </summary>


public class ObjAnimTrigger :MonoBehaviour {
	
	public GameObject objectToAnim; //the object, the parent, that will be the root of the animation with the animation component
	
	public GameObject objectWithParticle; //the particle system, the object that has the particle	
		
	public bool haveAnimToPlay; //are there a animation to play?
	
	public bool haveParticleToPlay; //are there a particle to play? (must be one particle system)
	
	public string animToPlay;
	public string particleToPlay;
	
	public float shakeDuration;
	
	public bool toDeactivateWhenUsed;
	
	//Manager
	protected AC2_GameManager gameManager;
	
		
	//shake stuff
	protected FollowCharacter.ShakeData shakeData;
	protected FollowCharacter cameraFollowCharacter; //to make it shake
	
	//some funcs
	void OnReset()
	{    
		GetComponent<BoxCollider>().enabled = true;
		
		//if there is a animComp, init animation
		if (haveAnimToPlay && objectToAnim != null)
		{
			// OnReset rewinds the first frame of animToPlay, samples it and stops it, so the object is
			// back in its start pose before the idle clip (a helicopter's helic_stay) takes over.
			Animation animComp = objectToAnim.GetComponent<Animation>();
			animComp.Play(animToPlay);
			animComp[animToPlay].normalizedTime = 0.00f;
			animComp.Sample();
			animComp.Stop(animToPlay);
			animComp.Play("helic_stay");
		}
	}
		
	void Start()
	{
		//get camera to set shake
		cameraFollowCharacter = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<FollowCharacter>();
		shakeData = new FollowCharacter.ShakeData(shakeDuration, 0.9f, 0.1f);
		
		gameManager =GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>();
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Only the player object counts, and nothing fires before the game has started.
		if(!other.name.Contains("PlayerGO") || gameManager.GameState == AC2_GameManager.GameStates.WaitStart) return;
		
		if (haveParticleToPlay && objectWithParticle != null) //do the particle thing
		{
			objectWithParticle.SendMessage("PlayEmitter",particleToPlay);
		}
		if (haveAnimToPlay && objectToAnim != null) //do the anim thing
		{
			objectToAnim.GetComponent<Animation>().Play(animToPlay);
		}

		// With no animated object the shake is shorter and noisier; with one it is longer and
		// smoother. Both overwrite the shake data made in Start, so shakeDuration is never used on
		// this path.
		if (objectToAnim == null) //shake little smaller - image from trace in the ground, example building collapsing
		{
			shakeData.duration = 0.4f;
			shakeData.noise = 0.6f;
			shakeData.smoothTime = 0.0f;
			cameraFollowCharacter.SendMessage("StartShakeCamera", shakeData);

		} else	//shake little more - image from a heavy trap, example catapult attack
		{
			shakeData.duration = 0.5f;
			shakeData.noise = 0.1f;
			shakeData.smoothTime = 0.2f;
			cameraFollowCharacter.SendMessage("StartShakeCamera", shakeData);
		}	
		
		// Turning off the box trigger makes it a one-shot; OnReset turns it back on.
		if (toDeactivateWhenUsed) GetComponent<BoxCollider>().enabled = false; //to turn of the box trigger so the player won't activate it anymore (if desired)
	}
	
}
