/*
 * Builds one player texture per blend source by drawing that source over the base texture, a frame
 * after Start. It then swaps the player material's main texture to match health or mud level. The
 * material's original texture is kept and restored on reset and on destroy, and the generated
 * textures are destroyed then too.
 */
using System.Collections;
using UnityEngine;
using SBS.Core;

public class VariableTexturesManager : MonoBehaviour {
	protected Texture prevMainTex;
	public Texture baseTexture;
	public Texture[] blendSources;
	public Texture2D[] results;
	
	public Material playerMat;
	
	void OnReset () {
		playerMat.mainTexture = prevMainTex;
	}
	
	void OnHealthChanged (float healthValue) {
		// Health below 30 uses results[2], below 60 uses results[1], otherwise results[0]. For
		// example, 45 selects results[1].
		if(healthValue < 30) playerMat.mainTexture = results[2];
		else if(healthValue < 60) playerMat.mainTexture = results[1];
		else playerMat.mainTexture = results[0];
	}
	
	void OnMidMud () {
		playerMat.mainTexture = results[1];
	}
	
	void OnHeavyMud () {
		playerMat.mainTexture = results[2];
	}

	IEnumerator CreateTextures () {
		// Generation waits for the end of the first frame. Until it runs, results holds whatever
		// was assigned in the inspector.
		yield return new WaitForEndOfFrame();
		results = new Texture2D[blendSources.Length];
		for(int i= 0; i < blendSources.Length; ++i) {
			results[i] = Image.CreateTexture(baseTexture, new BlitOp[] {
					new BlitOp() {
						type = BlitOpType.Draw,
						source = blendSources[i],
						sourceRect = new Rect(0,0,blendSources[i].width, -blendSources[i].height),
						destRect = new Rect(0,0, baseTexture.width, baseTexture.height)
					}
				},
				TextureFormat.ARGB32);
			results[i].filterMode = FilterMode.Trilinear;
		}
		
		// The current texture is saved only after generation, so OnReset and OnDestroy restore the
		// texture the material had at that point.
		if(playerMat != null) prevMainTex = playerMat.mainTexture;
		yield break;
	}
	
	void Awake(){
		
	}

	void Start () {
		StartCoroutine(CreateTextures());
	}
	
	void OnDestroy () {
		if(playerMat != null) {
			playerMat.mainTexture = prevMainTex;
		}
		foreach(Texture2D result in results)
			Destroy(result);
	}
}
