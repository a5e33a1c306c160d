/*
 * Switches rain and ambient sound off and on as the player passes through child trigger colliders,
 * which forward their entries via OnChildTriggerEnter.
 */
using UnityEngine;

public class RainIndoorController : MonoBehaviour {
	public GameObject enteringCollider;
	public GameObject exitCollider;
	public GameObject rainObject;

    protected AC2_SoundsManager soundsManager; 
	protected bool isEntering;

	void PlayerCollided(){    
		// Each pass flips the state: the first entry stops the rain, the next restarts it. The
		// toggle relies on entries alternating between inside and outside.
		isEntering = !isEntering;
		
		if(isEntering){
			rainObject.GetComponent<ParticleSystem>().Stop();
    		soundsManager.SendMessage("StopAmbientSounds");    		
		}else{
			rainObject.GetComponent<ParticleSystem>().Play();
    		soundsManager.SendMessage("PlayAmbientSounds");
		}
    }

	/// <summary>
	/// The entering and exit colliders' SimpleTriggers hand the player's entries on here.
	/// </summary>
	void OnChildTriggerEnter(SimpleTrigger.TriggerData triggerData){
		if(triggerData.other.name == "PlayerGO") PlayerCollided();
	}

    void Start () {
		isEntering = false;
    	soundsManager = GameObject.FindWithTag("MainCamera").GetComponent<AC2_SoundsManager>();
    }
}
