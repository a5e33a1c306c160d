/*
 * Spawns a copy of the dustFx prefab at this object's position and destroys it after five seconds,
 * doing nothing when unset.
 */
using UnityEngine;

public class DustFxBehaviour : MonoBehaviour
{
	public GameObject dustFx;
	
	void PlayDustFx() {
		if (dustFx != null) {
			GameObject fxGO = GameObject.Instantiate(this.dustFx) as GameObject;
			
			Transform fx = fxGO.transform;
			fx.position = this.gameObject.transform.position;
			
			GameObject.Destroy(fx.gameObject, 5.0f);
		}
	}
}
