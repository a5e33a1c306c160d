/*
 * Sets up one weather effect per session. OnInitSession picks the GameObject in AtmosphericFxs
 * whose name matches type, then starts it with its sound or stops it, depending on playOnAwake.
 * OnPlayAtmosphericFx and OnStopAtmosphericFx toggle that particle system and message
 * AC2_SoundsManager, which Start finds on the MainCamera.
 */
using UnityEngine;

public class AtmosphericFxController : MonoBehaviour {
	
	public enum AtmosphericFxType{
		None,
		Rain,
		Sand,
		Snow
	}
	
	public AtmosphericFxType type;
	public GameObject[] AtmosphericFxs;
	
	public bool playOnAwake = true;
	
	
	
	protected GameObject currentFxObject;
	protected AC2_SoundsManager soundsManager;
	
	protected void Start()
	{
		soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AC2_SoundsManager>();
		
	}
	
	
	
	protected void OnInitSession()
	{
		// Only None deactivates the listed objects. If no entry carries the matching name,
		// currentFxObject keeps its earlier value.
		switch(type)
		{
			case AtmosphericFxType.None:
				foreach( GameObject g in AtmosphericFxs)
				{
					g.active = false;
				}
				break;
			case AtmosphericFxType.Rain:	
				foreach( GameObject g in AtmosphericFxs)
				{
					if(g.name.Equals("Rain") )
					{
						currentFxObject = g;
					}
				}
				break;
			case AtmosphericFxType.Sand:	
				foreach( GameObject g in AtmosphericFxs)
				{
					if(g.name.Equals("Sand") )
					{
						// Sand also switches on its child named FxSand Streaks, which must exist
						// under the matched object.
						g.gameObject.transform.FindChild("FxSand Streaks").gameObject.active = true;
						currentFxObject = g;
						
					}
					
				}
				
				break;
			case AtmosphericFxType.Snow:	
				foreach( GameObject g in AtmosphericFxs)
				{
					if(g.name.Equals("Snow") )
					{
						currentFxObject = g;
					}
				}
				break;
			default:
				break;
		}
		
		if(type != AtmosphericFxType.None && playOnAwake)
		{
			currentFxObject.active = true;
			OnPlayAtmosphericFx();
			soundsManager.SendMessage("PlayAtmosphericSound", this.type);
		}
		// With playOnAwake off, the chosen effect is told not to start on its own and is stopped,
		// sound included, until something plays it.
		if(!playOnAwake && currentFxObject != null)
		{
			Debug.Log("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA");
			currentFxObject.GetComponent<ParticleSystem>().playOnAwake = false;
			OnStopAtmosphericFx();
		}
		
		
		
		
	}
	
	protected void OnPlayAtmosphericFx()
	{

		currentFxObject.GetComponent<ParticleSystem>().Play();
		soundsManager.SendMessage("PlayAtmosphericSound", this.type);
			
	}
	
	
	protected void OnStopAtmosphericFx()
	{
		
		currentFxObject.GetComponent<ParticleSystem>().Stop();
		soundsManager.SendMessage("StopAtmosphericSounds");
		
	}
	
}
