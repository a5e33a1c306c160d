/*
 * Turns a falling player who lands in this trigger into a balance-bar walk. The bar's facing, the
 * player's facing, the horizontal distance and the vertical velocity decide the outcome. On a
 * mount, it snaps the player onto the bar, switches the camera to the balance-bar sub-camera and
 * sends OnBalance to the player's kinematics. A player more than 5 units past the bar is instead
 * pushed diagonally. On exit, the trick camera and balance animation end, and the interface always
 * gets OnFinishZipline. Start caches the camera and interface references that both trigger
 * handlers use.
 */
using UnityEngine;

/// <summary>
/// BalanceBar. To recreate the bar effect in the last stage.
/// OBS: dont forget to config the trigger box size for this object (since it has no trigger box by default)
/// </summary>

public class BalanceBar : MonoBehaviour 
{	
	//referenced scripts:
	protected PlayerKinematics playerKin;
	
	//references:
	protected GameObject maincamera;
	
	//cam stuff
	protected AC2_CameraManager cameraManager;
	protected ObstaclesCamera obstacleCamera;
	
	//get control of inputs
	protected PlayerInputs inputs;
	
	protected AC2_Interface interfaces;
  
	protected GameObject playerRef;

	void OnTriggerEnter(Collider other)
	{
		// When the game ended by timeout, both entering and leaving are ignored; the game manager
		// is looked up by tag on every event.
		if (GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>().GameOverType == AC2_GameManager.GameOverTypes.Timeout) return;
		if(!other.name.Contains("PlayerGO")) return;
		
		//some effect for moving over other obstacles
		interfaces.SendMessage("OnStartZipline", other.transform);
		
		
		// A positive dot means the player faces within 90 degrees of the bar's forward direction.
		float dot = Vector3.Dot(gameObject.transform.forward, other.gameObject.transform.forward);
		
		Vector3 playerPos = other.gameObject.transform.position;
		// Heights are zeroed so the distance is horizontal only: a player at (1, 4, 10) and a bar
		// at (0, 0, 6) are about 4.12 apart.
		playerPos.y = 0;
		Vector3 obstaclePos = gameObject.transform.position;
		obstaclePos.y = 0;
		
		float distanceToObstacle = (playerPos - obstaclePos).magnitude;
		
		// Being behind needs both a distance above 5 and a larger z than the bar, so the 4.12
		// example above is not behind.
		bool isBehindObstacle = distanceToObstacle > 5.0f && playerPos.z > obstaclePos.z;
		
		// Taken from the first player that enters and reused for later entries.
		if(playerKin == null)
		{
			playerKin = other.gameObject.GetComponent<PlayerKinematics>();
		}
		
		// Mounting happens only while the player is falling.
		if (playerKin.Velocity.y < 0.0f && !isBehindObstacle)
		{ 
			if (dot > 0.0f) //if this is in the right direction 4 balance
			{
				//player start to balance
				playerKin.SendMessage("JumpedOnBalance", !playerKin.IsOnGround);
				// Tells everything under the level root that the player is grounded.
				LevelRoot.Instance.BroadcastMessage("OnPlayerOnGround");
				// Keeps the player's z but copies the bar's x and y, so the player lands on the
				// bar line at the spot where they came down.
				other.gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, other.gameObject.transform.position.z);
				
				cameraManager.SendMessage("OnStartSpecialCamera",AC2_CameraManager.SubCamStates.balanceBar);
				// Runs after the sub-camera request so the obstacle camera starts from the
				// balance-bar state.
				obstacleCamera.InitializeCamera();




				
				playerKin.SendMessage("OnBalance", gameObject.GetComponent<Obstacle>());
			}
			else if(distanceToObstacle < 3.0f)
			{
				playerKin.SendMessage("JumpedOnBalance", !playerKin.IsOnGround);
				LevelRoot.Instance.BroadcastMessage("OnPlayerOnGround");
				other.gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, other.gameObject.transform.position.z);
			
				cameraManager.SendMessage("OnStartSpecialCamera",AC2_CameraManager.SubCamStates.balanceBar);
				obstacleCamera.InitializeCamera();


				
				playerKin.SendMessage("OnBalance", gameObject.GetComponent<Obstacle>());
			}
		}
		else if(isBehindObstacle)
		{
			
			// A player behind the bar is pushed only when facing toward negative z; the flag is
			// true when the player is on the bar's positive-x side.
			if (other.gameObject.transform.forward.z < 0.0f)
			{
				other.gameObject.SendMessage("OnPushDiagonal", playerPos.x > obstaclePos.x ? true : false);
			}


		}
	}

	void OnTriggerExit(Collider other)
	{
		if (GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>().GameOverType == AC2_GameManager.GameOverTypes.Timeout) return;
		if(!other.name.Contains("PlayerGO")) return;
		// The trick camera and balance animation end only when the camera is in a special state,
		// not following or interpolating.
		if (cameraManager.CamState!=AC2_CameraManager.CamStates.follow && cameraManager.CamState != AC2_CameraManager.CamStates.interpolate)
		{
			cameraManager.SendMessage("OnEndTrickCamera");
			other.gameObject.GetComponent<PlayerAnimations>().SendMessage("OnBalanceEnd");
		}	
		
		
		// Sent on every player exit, whether or not a balance happened.
		interfaces.SendMessage("OnFinishZipline");
		
		
	}
	
	void Start () 
	{
		maincamera = GameObject.FindGameObjectWithTag("MainCamera");
		cameraManager = maincamera.GetComponent<AC2_CameraManager>();
		obstacleCamera = maincamera.GetComponent<ObstaclesCamera>();

		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<AC2_Interface>();
	}
	
}
