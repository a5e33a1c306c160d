/*
 * Forwards every trigger entry, with the entering collider and this object's name, to sendMsgTo as
 * OnChildTriggerEnter.
 */
using UnityEngine;

public class SimpleTrigger : MonoBehaviour
{
	public GameObject sendMsgTo;
	
	public struct TriggerData {
		public Collider other;
		public string triggerName;
	}
	
	
	void OnTriggerEnter(Collider other)
	{
		if(sendMsgTo != null) {
			TriggerData data = new TriggerData();
			data.other = other;
			data.triggerName = transform.name;
			sendMsgTo.SendMessage("OnChildTriggerEnter", data);
		}
	}
}
