/*
 * Starts the MainCamera's atmospheric effect when this trigger is entered and stops it on exit.
 * Unless useEverytimeEntering is set, only the first entry after each OnReset starts it.
 */
using UnityEngine;


public class AtmosphericTrigger : MonoBehaviour {
	
	public bool useEverytimeEntering;
	
	protected AtmosphericFxController atmController;
	protected bool played = false;
	
	protected void OnReset(){
		
		played = false;
	
	}

	// Use this for initialization
	protected void Start () {
		
		atmController = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AtmosphericFxController>();
		
	}
	
	protected void OnTriggerEnter()
	{
		if(useEverytimeEntering)
		{
			atmController.SendMessage("OnPlayAtmosphericFx");
		}
		else if(!played)
		{
			played=true;
			 atmController.SendMessage("OnPlayAtmosphericFx");
		}
		
	}
	
	protected void OnTriggerExit()
	{
		atmController.SendMessage("OnStopAtmosphericFx");
	}
	
	
	
}
