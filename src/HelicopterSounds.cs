/*
 * Plays a looping helicopter sound from OnStartGameplay and ties it to the object's animation.
 * While the helic_go1 clip plays, pitch rises by 1 and volume by 1.5 per second; once no animation
 * is playing, volume falls by 1 per second. OnReset stops the sound and restores volume 0.7 and
 * pitch 1.
 */
using UnityEngine;

public class HelicopterSounds : MonoBehaviour
{
    public AudioClip helichopterClip;
    protected AudioSource chopterSource;
    protected Animation chopterAnim;
    void Awake()
    {
        chopterSource = gameObject.AddComponent<AudioSource>();
        chopterSource.volume = 1f;
        chopterSource.minDistance = 8f;
        chopterSource.playOnAwake = false;
        chopterSource.loop = true;
        chopterSource.clip = helichopterClip;
    }
	// Use this for initialization
	void Start ()
	{
	    chopterAnim = gameObject.GetComponent<Animation>();
	}
    void OnStartGameplay()
    {
        SoundsManager.Instance.PlaySource(chopterSource);
    }
    private void OnReset()
    {
        chopterSource.volume = 0.7f;
        chopterSource.pitch = 1f;
        chopterSource.Stop();
    }

    // Update is called once per frame
    void Update ()
    {
        float DeltaTime = TimeManager.Instance.MasterSource.DeltaTime;
        if(chopterAnim.isPlaying)
        {
            if(chopterAnim.IsPlaying("helic_go1"))
            {
                chopterSource.pitch += DeltaTime;
                chopterSource.volume += DeltaTime * 1.5f;
            }
        }else
        {
            if(chopterSource.volume >=0)
            chopterSource.volume -= DeltaTime;
        }
	}
}
