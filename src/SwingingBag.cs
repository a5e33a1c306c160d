/*
 * A swinging bag that plays a looping swing sound from Start. When a player enters, it shakes the
 * camera, sends OnHitByBag and plays the hit sound. The bagSwing animation phase decides whether
 * the contact counts as a hit.
 */
using UnityEngine;

public class SwingingBag : MonoBehaviour 
{
	public Animation animComp;
	public float startAnimTime;
	public float speed = 1.0f;
		
	public AudioClip swingingLoop;
	public AudioClip bagHit;
	
	protected AudioSource loopSource;
	protected AudioSource hitSource;
	
	void OnTriggerEnter(Collider other)
	{		
		
		if(!other.name.Contains("PlayerGO")) return;
		
		// The modulo keeps only the phase within the current cycle: normalizedTime 2.6 becomes
		// 0.6, a hit, while 0.3 is not.
		float t = animComp["bagSwing"].normalizedTime % 1.0f;
		bool isHit = t > 0.4f && t < 0.9f;
		
		Debug.Log("on trigger bag" + other.name + "t" + t);
		
		FollowCharacter.ShakeData shakeData = new FollowCharacter.ShakeData(0.25f, 0.4f, 0.01f);
		GameObject.FindGameObjectWithTag("MainCamera").SendMessage("StartShakeCamera", shakeData);
		
		other.gameObject.SendMessage("OnHitByBag", isHit);
		
		SoundsManager.Instance.PlaySource(hitSource);
	}

	void Awake()
	{
		// Speed and start offset let several bags swing out of step.
		animComp["bagSwing"].speed = speed;
		animComp["bagSwing"].normalizedTime = startAnimTime;
		
		// The sources are created in Awake so Start can assign their clips.
		loopSource = gameObject.AddComponent<AudioSource>();
		loopSource.volume = 1.0f;
		loopSource.playOnAwake = false;
		loopSource.loop = true;
		
		hitSource = gameObject.AddComponent<AudioSource>();
		hitSource.volume = 1.0f;
		hitSource.playOnAwake = false;
		hitSource.loop = false;
	}
	
	void Start () 
	{	
		loopSource.clip = swingingLoop;
		SoundsManager.Instance.PlaySource(loopSource);
		hitSource.clip = bagHit;
	}
	
	void Update () 
	{
	}
}
