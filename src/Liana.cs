/*
 * When a PlayerGO object enters a child trigger, broadcasts OnStartLiana with the attach point;
 * Awake sets the default clip's speed and starting normalized time from inspector values.
 */
using UnityEngine;

public class Liana : MonoBehaviour 
{
  	protected GameObject playerRef;
	
	public Transform attachPointTr;
	
	public float animStartTime = 0.0f;
	public float animSpeed = 1.6f;
	
	void OnChildTriggerEnter(SimpleTrigger.TriggerData triggerData)
	{
		if(!triggerData.other.name.Contains("PlayerGO")) return;

		LevelRoot.Instance.BroadcastMessage("OnStartLiana", attachPointTr);
	}
	   
	void Awake()
	{
		playerRef = GameObject.FindGameObjectWithTag("Player");
		
		animation[animation.clip.name].speed = animSpeed;
		animation[animation.clip.name].normalizedTime = animStartTime;

	}
	
}
