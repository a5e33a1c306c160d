using UnityEngine;

/// <summary>
/// Flagpole end. OBS: dont forget to config the trigger box size for this object (since it has no trigger box by default)
/// </summary>

public class FlagPoleEnd : MonoBehaviour
{	
	//references:
	protected GameObject maincamera;

    void OnTriggerEnter(Collider other)
	{
		//if character hit trigger stop the climb animation (if the animator also created)
		if(!other.name.Contains("PlayerGO")) return;
		
		// Broadcast from the level root, so every listener stops climbing, not just the player.
		LevelRoot.Instance.BroadcastMessage("OnStopClimbing");
	}

	void Start()
	{
		maincamera = GameObject.FindGameObjectWithTag("MainCamera");
	}


}
