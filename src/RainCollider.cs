/*
 * Stops the tagged rain particles and the ambient sounds while the collider named PlayerGO is
 * inside this trigger, and restarts both when it leaves.
 */
using UnityEngine;

public class RainCollider : MonoBehaviour {
    protected GameObject rainObject;    
    protected AC2_SoundsManager soundsManager;    

	/// <summary>
	/// rainObject is looked up by the Atmospheric tag only when OnSlideShow is received, so that
	/// message must arrive before the first trigger event.
	/// </summary>
	private void OnSlideShow() {
    	rainObject = GameObject.FindGameObjectWithTag("Atmospheric");
    }	

	void OnTriggerEnter (Collider other) {
    	if(other.collider.name == "PlayerGO"){    
    		rainObject.GetComponent<ParticleSystem>().Stop();
    		soundsManager.SendMessage("StopAmbientSounds");    		
        }
    }

    void OnTriggerExit (Collider other){    	
    	if(other.collider.name == "PlayerGO"){
    		rainObject.GetComponent<ParticleSystem>().Play();
    		soundsManager.SendMessage("PlayAmbientSounds");
        }
    }

    void Start () {
    	soundsManager = GameObject.FindWithTag("MainCamera").GetComponent<AC2_SoundsManager>();
    }
}
