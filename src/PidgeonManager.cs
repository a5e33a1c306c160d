/*
 * Plays its clip once and broadcasts OnFlyAway to this object and its children on the first
 * trigger entry; OnReset rearms it.
 */
using UnityEngine;

public class PidgeonManager : MonoBehaviour
{
    #region Fields
    protected AudioSource source;
    public		AudioClip	clip;
    protected bool          flown = false;
    #endregion


    void OnTriggerEnter(Collider other)
    {
        if (!flown)
        {
            gameObject.BroadcastMessage("OnFlyAway");
            SoundsManager.Instance.PlaySource(source);
            flown = true;
        }
    }

    void OnReset()
    {
        flown = false;
    }

    #region MonoBehaviour
	void Awake () 
    {
        // The AudioSource is created in code and set up for a single non-looping play of clip.
        source = gameObject.AddComponent<AudioSource>();
        source.loop = false;
        source.volume = 1.0f;
        source.clip = clip;
        source.playOnAwake = false;
        flown = false;
	}
    #endregion
}
