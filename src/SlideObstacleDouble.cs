/*
 * Works like a single slide obstacle but drives every child Animation and two lights. On a player
 * hit it broadcasts OnSlideObstacleHit, plays a sound, starts all animations at 1.5 speed and sets
 * hit. OnReset freezes every animation at its first frame; OnRespawn does so only when hit is set.
 * Update flips both lights' texture offsets at a random interval of 0.35 to 0.5 seconds.
 */
using UnityEngine;

public class SlideObstacleDouble : MonoBehaviour
{

    protected bool hit;
    protected Animation[] animComps;
    protected int texturePosIndex = 0;
    protected float lightTime = -1f;
    protected float[] texturePosition = new float[] { 0.5f, 1.0f };
    protected float lightsChange = 0.5f;
    public GameObject[] lightFx;

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("SLIDE OBSTACLE HIT");
        if (other.tag != "Player")
            return;

        LevelRoot.Instance.BroadcastMessage("OnSlideObstacleHit");
        gameObject.SendMessage("PlayObstacleSound");
        foreach(Animation anim in animComps)
        {
            Debug.Log("ANIM" + anim.name);
            anim.Play();
            anim[anim.clip.name].speed = 1.5f;
        }

        hit = true;
        return;

    }

    void OnReset()
    {
        foreach (Animation anim in animComps)
        {
            anim.Play();
            anim[anim.clip.name].normalizedTime = 0.0f;
            anim[anim.clip.name].speed = 0.0f;
        }
        hit = false;
    }

    void OnRespawn()
    {
        if(hit)
            OnReset();
    }
    void Awake()
    {
        animComps = gameObject.GetComponentsInChildren<Animation>();
		Debug.Log("anim comp is" + animComps);
		foreach(Animation anim in animComps)
	 	{
			Debug.Log("NAME" + anim.name);
	 	}
     
    }
    void Start()
    {
        lightTime = TimeManager.Instance.MasterSource.TotalTime;
        // Start sets the two lights to opposite offsets.
        lightFx[0].gameObject.renderer.material.SetTextureOffset("_MainTex", new Vector2(texturePosition[1], 1f));
        lightFx[1].gameObject.renderer.material.SetTextureOffset("_MainTex", new Vector2(texturePosition[0], 1f));
        lightsChange = Random.Range(0.35f, 0.5f);
    }

    void Update()
    {
        float currentTime = TimeManager.Instance.MasterSource.TotalTime;
        if (currentTime - lightTime > lightsChange)
        {
            lightTime = currentTime;
            lightFx[0].gameObject.renderer.material.SetTextureOffset("_MainTex", new Vector2(texturePosition[texturePosIndex++ % texturePosition.Length], 1f));
            // The second light reads one index ahead of the first, so the two always show opposite
            // offsets. Index 0 gives 0.5 and 1.0; index 1 gives 1.0 and 0.5.
            lightFx[1].gameObject.renderer.material.SetTextureOffset("_MainTex", new Vector2(texturePosition[texturePosIndex % texturePosition.Length], 1f));
        }
    }
}
