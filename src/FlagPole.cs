using UnityEngine;

/// <summary>
/// Flagpole. OBS: dont forget to config the trigger box size for this object (since it has no trigger box by default)
/// </summary>

public class FlagPole : MonoBehaviour
{	
	//references:
	protected GameObject maincamera;
	
	//cam stuff
	protected AC2_CameraManager cameraManager;
	protected ObstaclesCamera obstacleCamera;

	void OnTriggerEnter(Collider other)
	{
		//if character hit trigger stay on the specific obstacle cam (and start climbing, if the animator is also set)
		if(!other.name.Contains("PlayerGO")) return;

		cameraManager.SendMessage("OnStartSpecialCamera",AC2_CameraManager.SubCamStates.flagPole);
		obstacleCamera.InitializeCamera();

		other.gameObject.GetComponent<PlayerKinematics>().SendMessage("OnFlagPole", gameObject.GetComponent<Obstacle>());

		// Places the player 0.25 units on the world -z side of the pole, on its x and z, keeping
		// their height.
		float playerDepth = 0.25f;

		Vector3 attachDirection = Vector3.forward * -playerDepth;
		
		other.gameObject.transform.position = new Vector3(gameObject.transform.position.x, other.gameObject.transform.position.y, gameObject.transform.position.z) + attachDirection;
	}

	void Start()
	{
		maincamera = GameObject.FindGameObjectWithTag("MainCamera");
		cameraManager = maincamera.GetComponent<AC2_CameraManager>();
		obstacleCamera = maincamera.GetComponent<ObstaclesCamera>();
	}
}
