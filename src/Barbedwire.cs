using UnityEngine;

/// <summary>
/// Barbedwire. To recreate the barbedwire effect in the last stage - make the player crawl.
/// OBS: dont forget to config the trigger box size for this object (since it has no trigger box by default)
/// </summary>

public class Barbedwire : MonoBehaviour
{	
	//referenced scripts:
	protected PlayerKinematics playerKin;
	
	//references:
	protected GameObject maincamera;
	
	//cam stuff
	protected AC2_CameraManager cameraManager;
	protected ObstaclesCamera obstacleCamera;
	
	//jump collision
	protected GameObject jumpCollision;
	
	protected BoxCollider activationTrigger;
	
	protected AC2_GameManager gameManager;
	
	/// <summary>
	/// Runs in Stay rather than Enter, so a player who lands later or turns round while inside the
	/// zone still starts crawling.
	/// </summary>
	void OnTriggerStay(Collider other)
	{	
		if(!other.name.Contains("PlayerGO")) return;
		
		if(playerKin == null)
		{
			playerKin = other.gameObject.GetComponent<PlayerKinematics>();
		}
		
		bool alreadyCrawling = playerKin.IsCrawling;
		bool isGrounded = playerKin.IsOnGround;
		
		float dot = Vector3.Dot(gameObject.transform.forward, other.gameObject.transform.forward);
		
		// IsCrawling stops this from restarting the crawl on every physics step.
		if (dot > 0.0f && isGrounded && !alreadyCrawling) //if this is in the right direction 4 crawl
		{
			//player start to crawl
			jumpCollision.active = false;

			cameraManager.SendMessage("OnStartSpecialCamera",AC2_CameraManager.SubCamStates.barbedWire);
			obstacleCamera.InitializeCamera();


			
			other.gameObject.GetComponent<PlayerKinematics>().SendMessage("OnCrawl", gameObject.GetComponent<Obstacle>());
		}
	}
	

	void OnTriggerExit(Collider other)
	{
		// Exits before gameplay has started, where StartGameplayTime is below 0, are ignored.
		if(!other.name.Contains("PlayerGO") || gameManager.StartGameplayTime < 0.0f) return;
		
		if (!jumpCollision.active) //only if was crawling
		{
			//player stop to crawl
			jumpCollision.active = true;
			
			cameraManager.SendMessage("OnEndTrickCamera");
			other.gameObject.GetComponent<PlayerAnimations>().SendMessage("OnCrawlEnd");
		}
	}
	

	void Start()
	{
		maincamera = GameObject.FindGameObjectWithTag("MainCamera");
		cameraManager = maincamera.GetComponent<AC2_CameraManager>();
		obstacleCamera = maincamera.GetComponent<ObstaclesCamera>();
		
		// Needs a child named JumpCollision; without it, Find returns null and this line throws.
		jumpCollision = this.gameObject.transform.Find("JumpCollision").gameObject;
		
		activationTrigger = this.gameObject.GetComponent<BoxCollider>();
		activationTrigger.isTrigger = true;
		
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>();
	}

	void OnReset()
	{    
		activationTrigger.isTrigger = true;
	}

}
