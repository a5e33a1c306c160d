/*
 * When the player enters its trigger, broadcasts OnSlideObstacleHit, plays its child animation at
 * 1.5 speed, plays a sound and shakes the camera. OnReset and OnRespawn freeze the animation at
 * its first frame. Update flickers a light by switching its texture offset between 0.5 and 1.0 at
 * a random interval set in Start.
 */
using UnityEngine;

public class SlideObstacle : MonoBehaviour
{
    protected Animation animComp;
    protected int texturePosIndex = 0;
    protected float[] texturePosition = new float[] { 0.5f, 1.0f };
    protected float lightTime = -1f;
    protected float lightsChange = 0.5f;
    public GameObject lightFx;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Player")
            return;

        LevelRoot.Instance.BroadcastMessage("OnSlideObstacleHit");

     
		 animComp[animComp.clip.name].speed = 1.5f;
		 animComp.Play();
         gameObject.SendMessage("PlayObstacleSound");

         FollowCharacter.ShakeData shakeData = new FollowCharacter.ShakeData(0.3f, 0.3f, 0.01f);
         GameObject.FindGameObjectWithTag("MainCamera").SendMessage("StartShakeCamera", shakeData);
		return;

    }

    void OnReset()
    {
		// Calling Play and then zeroing time and speed holds the clip at its first frame.
		animComp.Play();
		animComp[animComp.clip.name].normalizedTime = 0.0f;
		animComp[animComp.clip.name].speed = 0.0f;
    }

    void OnRespawn()
    {
        OnReset();
    }

    void Awake()
    {
        animComp = gameObject.GetComponentInChildren<Animation>();
       
    }
    void Start()
    {
        lightTime = TimeManager.Instance.MasterSource.TotalTime;
        lightFx.gameObject.renderer.material.SetTextureOffset("_MainTex", new Vector2(texturePosition[0], 1f));
        lightsChange = Random.Range(0.25f, 0.45f);
    }

    void Update()
    {
        float currentTime = TimeManager.Instance.MasterSource.TotalTime;
        if (currentTime - lightTime > lightsChange)
        {
            lightTime = currentTime;
            // The index only grows, so offsets go 0.5, 1.0, 0.5 and so on; the first switch
            // repeats the value set in Start.
            lightFx.gameObject.renderer.material.SetTextureOffset("_MainTex", new Vector2(texturePosition[texturePosIndex++ % texturePosition.Length], 1f));
        }
    }
}
