using UnityEngine;

public class DustFxBehaviour : MonoBehaviour
{
	public GameObject dustFx;
	
	/// <summary>
	/// Spawns dustFx at this object's position and destroys it after 5 seconds. Does nothing when
	/// dustFx is unset.
	/// </summary>
	void PlayDustFx() {
		if (dustFx != null) {
			GameObject fxPref = this.dustFx as GameObject;
			
			if (null == fxPref) {
				return;
			}
			
			GameObject fxGO = GameObject.Instantiate(fxPref) as GameObject;
			
			Transform fx = fxGO.transform;
			fx.position = this.gameObject.transform.position;
			
			GameObject.Destroy(fx.gameObject, 5.0f);
		}
	}
}
