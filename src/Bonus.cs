/*
 * Makes a pickup bob up and down. When the player touches it, the pickup hides itself, broadcasts
 * its type through the level root, and then tells each listed barrel to explode once that barrel's
 * own delay has passed. takenTime links the trigger and Update: -1 means not taken, so no barrel
 * fires until OnTriggerEnter sets it. OnInitSession clears takenTime and every msgSent flag so the
 * sequence can run again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bonus : MonoBehaviour {

    [System.Serializable]
    public class barrelData
    {
        public ExplosiveBarrel barrel;
        public float delay;
        [HideInInspector]
        public bool msgSent;
    }

    public enum BonusTypes
    {
        money,
        detonate,
        time
    };


    public Vector3 startPosition;

    protected float startTime;
    public BonusTypes bonusType;
    public GameObject bonusGO;

    public List<barrelData> barrels;
    [SerializeField]
    protected float floatSpeed = 5f, floatAmplitude = 0.06f;
    protected float takenTime = -1f;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Player")
            return;

        bonusGO.renderer.enabled = false;
        gameObject.collider.enabled = false;

        LevelRoot.Instance.BroadcastMessage("OnBonusHit", bonusType);

        takenTime = TimeManager.Instance.MasterSource.TotalTime;
    }

    void OnInitSession()
    {
        bonusGO.renderer.enabled = true;
        gameObject.collider.enabled = true;

        takenTime = -1f;

        foreach(barrelData barrel in barrels)
        {
            barrel.msgSent = false;
        }
    }

    void Awake()
    {
    }

	// Use this for initialization
	void Start ()
    {
        startPosition = transform.localPosition;
        // The random 0 to 1 s offset puts neighbouring bonuses out of phase.
        startTime = TimeManager.Instance.MasterSource.TotalTime + Random.Range(0f, 1f);
	}
	
	// Update is called once per frame
	void Update ()
    {
        float currentTime = TimeManager.Instance.MasterSource.TotalTime;

        float localTime = TimeManager.Instance.MasterSource.TotalTime - startTime;
        // With the defaults the offset swings by 0.06 units at 5 rad/s, one cycle roughly every
        // 1.26 s.
        float shiftOffset = floatAmplitude * Mathf.Sin(localTime * floatSpeed);
        
        transform.localPosition = new Vector3(startPosition.x, startPosition.y + shiftOffset, startPosition.z);

        if(takenTime > 0f && barrels.Count > 0)
        {
            foreach(barrelData b in barrels)
            {
                // Example: taken at 10 s with delay 0.5, the barrel gets Explode on the first
                // frame after 10.5 s.
                if(currentTime > takenTime + b.delay && !b.msgSent)
                {
                    b.barrel.SendMessage("Explode");
                    b.msgSent = true;
                }
            }
        }
	}
}
