using UnityEngine;

/// <summary>
/// Ladder Stair. To recreate the ladder stair effect in the last stage.
/// OBS: dont forget to config the trigger box size for this object (since it has no trigger box by default)
/// </summary>

public class LadderStair : MonoBehaviour
{
	public Transform startPosition;
	
	//reference scripts
	protected PlayerKinematics playerKin;
	
	//references
	protected GameObject player;
	protected GameObject maincamera;
	
	//cam stuff
	protected AC2_CameraManager cameraManager;
	protected AC2_GameManager gameManager;
	
	protected ObstaclesCamera obstacleCamera;
	
	protected BoxCollider activationTrigger;
	
	protected bool ladderActive;

	void OnTriggerEnter(Collider other)
	{
		if(!other.name.Contains("PlayerGO")) return;
		
		if(playerKin == null)
		{
			playerKin = other.gameObject.GetComponent<PlayerKinematics>();		
		}
		
		player = other.gameObject;
		
		bool isGrounded = playerKin.IsOnGround;
		
		float dot = Vector3.Dot(gameObject.transform.forward, other.gameObject.transform.forward);
		
		Vector3 playerPos = other.gameObject.transform.position;
		playerPos.y = 0;
		Vector3 obstaclePos = gameObject.transform.position;
		obstaclePos.y = 0;
		
		float distanceToObstacle = (playerPos - obstaclePos).magnitude;
		
		// Behind here means more than 3.9 units away flat, with the ladder further along z than
		// the player.
		bool isBehindObstacle = distanceToObstacle > 3.9f && obstaclePos.z > playerPos.z;
		
		// Needs an airborne player facing against the ladder, higher than 1 unit and behind it.
		// Then they are moved to startPosition.
		if (dot < 0.0f && !isGrounded) //if this is in the right direction
		{
			//player start to ladder
			//check if player jumped too high
			if(other.gameObject.transform.position.y > 1.0f && isBehindObstacle)
			{
				LevelRoot.Instance.BroadcastMessage("OnPlayerOnGround");
				ladderActive = true;
				Vector3 pos = activationTrigger.transform.position;
				pos.z -= activationTrigger.bounds.extents.z;
				other.gameObject.transform.position = startPosition.position;
				
				cameraManager.SendMessage("OnStartSpecialCamera",AC2_CameraManager.SubCamStates.ladderStair);
			
				obstacleCamera.InitializeCamera();

				other.gameObject.GetComponent<PlayerKinematics>().SendMessage("OnLadderStair", gameObject.GetComponent<Obstacle>());
						
			}
			
		}
	}
	

	void OnTriggerExit(Collider other)
	{
		if(!other.name.Contains("PlayerGO")) return;
		
		if (cameraManager.CamState!=AC2_CameraManager.CamStates.follow && cameraManager.CamState != AC2_CameraManager.CamStates.interpolate && ladderActive)
		{
			cameraManager.SendMessage("OnEndTrickCamera");
			other.gameObject.GetComponent<PlayerAnimations>().SendMessage("OnLadderStairEnd");
		}
		// Cleared on any exit of the player, even when the camera was not switched.
		ladderActive = false;
		
	}
	

	void Start ()
	{
		ladderActive = false;
		maincamera = GameObject.FindGameObjectWithTag("MainCamera");
		cameraManager = maincamera.GetComponent<AC2_CameraManager>();
		obstacleCamera = maincamera.GetComponent<ObstaclesCamera>();
		
		activationTrigger = this.gameObject.GetComponent<BoxCollider>();
		activationTrigger.isTrigger = true;
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>();
	}
	

	void OnReset()
	{    
		ladderActive = false;
		activationTrigger.isTrigger = true;
	}
	

	/// <summary>
	/// Ends the climb animation but leaves the camera as it is.
	/// </summary>
	void OnTimeout()
	{
		if ( ladderActive)
		{
			player.GetComponent<PlayerAnimations>().SendMessage("OnLadderStairEnd");
			ladderActive = false;
		}
	}
	

	protected void ArmEnergyEnded()
	{
		if ( ladderActive )
		{		
			cameraManager.SendMessage("OnEndTrickCamera");
			player.GetComponent<PlayerAnimations>().SendMessage("OnLadderStairEnd");
		}
	}

}
