/*
 * Plays menu-side audio on four AudioSources created on this GameObject in Awake. Each play method
 * assigns a clip and hands the source to SoundsManager.Instance. FadeOutMusic and FadeInMusic only
 * set flags and a target volume, and Update then moves the music volume toward that target using
 * TimeManager's master delta time. Start looks up AC2_Interface by the "Interface" tag, which
 * PlayMusic reads.
 */
using UnityEngine;

public class AC2_OffgameSoundsManager:MonoBehaviour {
	
	public AudioClip click;
	public AudioClip music;
	public AudioClip interfaceMusic;
	public AudioClip endGame;
	
	protected AudioSource musicSource;
	protected AudioSource logSource;
	protected AudioSource jingleSource;
	protected AudioSource bgSource;
	
	protected AC2_Interface interfaces;
	protected bool fadeOutMusic;
	protected bool fadeInMusic; 
	protected float initialMusicVolume;
	protected float volumeToReach;

	/// <summary>
	/// Leaves the music alone only when interfaceMusic is both assigned and playing. Otherwise it
	/// starts that clip at 0.7 volume, and only on the start, reward and negative-reward pages.
	/// </summary>
	protected void PlayMusic()
	{
		if((musicSource.clip != interfaceMusic)
		   || !musicSource.isPlaying)
		{
			if (interfaces.State == AC2_Interface.StartPage || interfaces.State==AC2_Interface.RewardPage
				|| interfaces.State==AC2_Interface.NegRewardPage)
			{
				musicSource.clip = interfaceMusic;
				SoundsManager.Instance.musicClip = interfaceMusic;
				musicSource.volume = 0.7f;
				
				SoundsManager.Instance.PlayMusicSource(musicSource);
		
			}
		}
		
	}
	
	protected void PlayClick()
	{
		
		logSource.clip = click;
		SoundsManager.Instance.PlaySource(logSource);
	}
	
	protected void PlayEndGame()
	{
		jingleSource.clip = endGame;
		SoundsManager.Instance.PlaySource(jingleSource);
	}
	
	protected void StopJingleSource()
	{
		jingleSource.Stop();
	}
	
	protected void StopMusic()
	{
		musicSource.Stop();
		
	}
	
	protected void FadeOutMusic(float _volumeToReach)
	{
		// Remembered so that a later FadeInMusic with a target above 1 can return to this volume.
		initialMusicVolume = musicSource.volume;
		volumeToReach = _volumeToReach;
		fadeOutMusic = true;
		fadeInMusic = false;
	}
	
	protected void FadeInMusic(float _volumeToReach)
	{
		// A target above 1 means the pre-fade volume: after FadeOutMusic(0) from 0.7,
		// FadeInMusic(2) fades back up to 0.7.
		volumeToReach = (_volumeToReach > 1.0f ? initialMusicVolume : _volumeToReach);
		fadeInMusic = true;
		fadeOutMusic = false;
	}
	protected void Awake()
	{
		
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.volume = 0.7f;
		musicSource.playOnAwake = false;
		musicSource.loop = true;
		
		bgSource = gameObject.AddComponent<AudioSource>();
		bgSource.volume= 0.7f;
		bgSource.playOnAwake = false;
		bgSource.loop=true;
		
		logSource = gameObject.AddComponent<AudioSource>();
		logSource.playOnAwake = false;
		logSource.volume = 1.0f;
		
		jingleSource = gameObject.AddComponent<AudioSource>();
		jingleSource.playOnAwake = false;
		jingleSource.volume = 0.7f;
		
		
		fadeInMusic = false;
		fadeOutMusic = false;
		initialMusicVolume = musicSource.volume;
		volumeToReach = 0.0f;
		
	}
	
	protected void Start()
	{
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<AC2_Interface>();
	}
	
	protected void Update()
	{
		if(fadeOutMusic)
		{
			// Volume falls by one unit per second of master time, so 0.7 to 0 takes about 0.7 s;
			// the flag clears once the volume is at or below the target.
			musicSource.volume -= TimeManager.Instance.MasterSource.DeltaTime;
			
			if(musicSource.volume <= volumeToReach) 
			{
				fadeOutMusic = false;
			}
		}
		
		if(fadeInMusic)
		{
			musicSource.volume += TimeManager.Instance.MasterSource.DeltaTime;
			
			if(musicSource.volume >= volumeToReach)
			{ 
				fadeInMusic = false;
				// Sets the exact target so the last step's overshoot does not remain.
				musicSource.volume = volumeToReach;
			}
		}
		
	}
	
}
