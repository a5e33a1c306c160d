/*
 * Sends goalTransform in a StartFinalSceneController message to any entering object whose name
 * contains PlayerGO.
 */
using UnityEngine;


public class FinalSceneTrigger : MonoBehaviour {
		
	public Transform goalTransform;
	
	void OnTriggerEnter( Collider other)
	{
		if(!other.name.Contains("PlayerGO")) return;
			 
		GameObject playerGO = other.gameObject;
		 
		playerGO.SendMessage("StartFinalSceneController", goalTransform);
	}

}
