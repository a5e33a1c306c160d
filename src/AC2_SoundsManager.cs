/*
 * Drives in-game audio through AudioSources added to this GameObject in Awake. Music, ambience,
 * weather and obstacle loops get dedicated looping sources; animations, obstacles, bonuses and
 * jingles get one-shot sources; short game sounds share a pool of gameSourcesNumber one-shot
 * sources. Handlers pick a clip from the inspector fields, assign it and pass the source to
 * SoundsManager.Instance. Music and super-run fades are flag-driven and advanced in Update with
 * TimeManager's master delta time. The end-of-run handlers fade the music to silence and play a
 * positive or negative jingle.
 */
using UnityEngine;

public class AC2_SoundsManager : MonoBehaviour
{

	public enum GeneralGameSounds 
	{
		hurry_up,
		ready,
		go
	}

	public AudioClip bonusMoney;
	public AudioClip bonusTime;
	public AudioClip hurryUp;
	public AudioClip detonate;
	public AudioClip posJingle;
	public AudioClip negJingle;
	public AudioClip ingameMusic;
	public AudioClip rain;
	public AudioClip sandstorm;
	public AudioClip superRun;
	public AudioClip ambient;
	public AudioClip creakingRope;
	public AudioClip handRope;
	public AudioClip ropeCreakingLoop;
	public AudioClip[] crawl;
	
	
	public enum BonusSounds
	{
		bonusMoney,
		bonusTime,
		trick
	}

	public enum ObstacleSoundsType
	{
		Liana,
		Rope,
		Hand,
		Crawl
	}


	protected AudioSource musicSource;
	protected AudioSource ambientSource;
	protected AudioSource atmosphericSource;
	protected AudioSource jingleSource;
	protected AudioSource bonusSource;
	protected AudioSource animationsSource;
	protected AudioSource obstacleSource;
	protected AudioSource obstacleLoopSource;
	
	/// <summary>
	/// Read once in Awake to size the pool; changing it afterward does not resize
	/// gameSoundsSources.
	/// </summary>
	protected int gameSourcesNumber = 3;
	protected AudioSource[] gameSoundsSources;
	
	protected float fadeStartTime = -1f;

	protected float fadeSource;
	protected float fadeTarget;
	protected float bgStartPitch;
	
	protected float loudTimer;
	protected float loudInterval;
	protected bool firstTime = true;
	
	protected bool ingameSoundsEnabled;
	
	protected AC2_Interface interfaces;
	protected AC2_GameManager gameManager;
	
	protected  bool fadeIntro;
	
	protected  bool fadeOutMusic;
	
	protected bool fadeInMusic;

	protected float volumeToReach;
	protected float initialMusicVolume;
	protected bool fadeOutSuperRunAnimation;
	
	
	private void CheatMusicVolumeOff()
	{
		musicSource.volume = 0.0f;
	}
	
	/// <summary>
	/// Sets the volumes for a new run; the ambient value set here is replaced by 1 as soon as
	/// PlayAmbientSounds runs.
	/// </summary>
	private void OnReset()
	{
		musicSource.volume = 0.5f;
		ambientSource.volume = 0.35f;
		bonusSource.volume  =0.7f;
		jingleSource.volume = 0.55f;
	}
	
	protected void FadeOutMusic(float _volumeToReach)
	{
		// Stores the volume at fade start so that FadeInMusic can return to it when given a target
		// above 1.
		initialMusicVolume = musicSource.volume;
		volumeToReach = _volumeToReach;
		fadeOutMusic = true;
		fadeInMusic = false;
	}
	
	protected void FadeInMusic(float _volumeToReach)
	{
		// Any target above 1 restores the remembered volume. For example, after OnTimeout fades
		// the music from 0.7, FadeInMusic(5) fades it back up to 0.7.
		volumeToReach = (_volumeToReach > 1.0f ? initialMusicVolume : _volumeToReach);
		fadeInMusic = true;
		fadeOutMusic = false;
	}
	
	protected void OnBonusHit(Bonus.BonusTypes bonusType)
	{
		// Only money, time and detonate set a clip; for any other bonus type, bonusSource replays
		// whatever clip it held from the previous call.
		switch(bonusType)
		{
			case Bonus.BonusTypes.money: bonusSource.clip = bonusMoney;break;
			case Bonus.BonusTypes.time: bonusSource.clip = bonusTime;break;
			case Bonus.BonusTypes.detonate: bonusSource.clip = detonate;break;
		}
		
		SoundsManager.Instance.PlaySource(bonusSource);
	}
	
	protected void PlayAmbientSounds() 
	{
		// With no ambient clip assigned, nothing plays and the ambient volume is left as it was.
		if(ambient!=null)
		{
			ambientSource.volume = 1.0f;
			ambientSource.clip = ambient;
			SoundsManager.Instance.PlaySource(ambientSource);
		}
	}
	
	/// <summary>
	/// Reached by SendMessage from AtmosphericFxController. Rain and Sand choose a clip; for any
	/// other type, the looping source restarts with its previous clip.
	/// </summary>
	protected void PlayAtmosphericSound (AtmosphericFxController.AtmosphericFxType fxType)
	{
		switch(fxType)
		{
			case AtmosphericFxController.AtmosphericFxType.Rain: atmosphericSource.clip = rain;break;
			case AtmosphericFxController.AtmosphericFxType.Sand: atmosphericSource.clip = sandstorm;break;
		}
		SoundsManager.Instance.PlaySource(atmosphericSource);
	}
	
	protected void PlayObstacleSound(ObstacleSoundsType soundType)
	{
		
		// Liana and Hand use the looping source, so their creak continues until
		// StopObstacleSounds. Rope and Crawl use the one-shot source.
		switch(soundType)
		{
			case ObstacleSoundsType.Liana: 
				obstacleLoopSource.clip = creakingRope;
				SoundsManager.Instance.PlaySource(obstacleLoopSource);
				break;
			case ObstacleSoundsType.Hand: 
				obstacleLoopSource.clip = ropeCreakingLoop;
				SoundsManager.Instance.PlaySource(obstacleLoopSource);
				break;
			case ObstacleSoundsType.Rope:
				obstacleSource.clip = handRope;
				SoundsManager.Instance.PlaySource(obstacleSource);break;
			case ObstacleSoundsType.Crawl:
				// Integer Random.Range excludes its upper bound, so three crawl clips give index
				// 0, 1 or 2; an empty array makes the index out of range.
				obstacleSource.clip = crawl[Random.Range(0,crawl.Length)];
				SoundsManager.Instance.PlaySource(obstacleSource);break;
		}
	}
	
	protected void StopObstacleSounds()
	{
		obstacleLoopSource.Stop();
		obstacleSource.Stop();
	}
	
	protected void StopAtmosphericSounds()
	{
		
		atmosphericSource.Stop();
	}
	
	protected void OnFinished()
	{
		FadeOutMusic(0.0f);
		PlayPosJingle();
	}
	
	protected void OnFinishedGame()
	{
		FadeOutMusic(0.0f);
		PlayPosJingle();
	}
	
	protected void OnTimeout()
	{
		FadeOutMusic(0.0f);
		PlayNegJingle();
	}
	
	protected void OnEnergyFinished()
	{
		FadeOutMusic(0.0f);
		PlayNegJingle();
	}
		
	/// <summary>
	/// Scans in array order and returns the first source that is not playing, or null when every
	/// source is busy.
	/// </summary>
	public AudioSource FreeAudioSource(AudioSource[] sources)
	{
		for(int i = 0; i < sources.Length; i++)
		{
			if(!sources[i].isPlaying) return sources[i];
		}
		
		return null;
	}
	
	protected void PlayPosJingle()
	{
		jingleSource.clip = posJingle;
		SoundsManager.Instance.PlaySource(jingleSource);
	}
	
	protected void PlayNegJingle()
	{

		jingleSource.clip = negJingle;
		SoundsManager.Instance.PlaySource(jingleSource);
	}

	/// <summary>
	/// When all pooled sources are playing, the clip is dropped instead of interrupting one of
	/// them.
	/// </summary>
	protected void PlayGameSound(AudioClip gameClip)
	{
		
		AudioSource freeSource = FreeAudioSource(gameSoundsSources);
		if(freeSource != null)
		{
			freeSource.clip = gameClip;
			SoundsManager.Instance.PlaySource(freeSource);
		}
	}

	/// <summary>
	/// Only hurry_up has a clip. ready and go reach the default branch and return without playing,
	/// leaving the free source untouched.
	/// </summary>
	protected void PlayGeneralGameSound(GeneralGameSounds soundType)
	{
		
		AudioSource freeSource = FreeAudioSource(gameSoundsSources);
		if(freeSource != null)
		{
			switch(soundType)
			{
				case GeneralGameSounds.hurry_up: 
					freeSource.clip = hurryUp;
					break;
				default:
					return;
			}
			
			SoundsManager.Instance.PlaySource(freeSource);
		}
		
	}
	

	
	/// <summary>
	/// Jingle, bonus and pooled game sources are not stopped here, so a jingle already playing
	/// carries on.
	/// </summary>
	protected void StopAllSources()
	{
		
		musicSource.Stop();
		animationsSource.Stop();
		ambientSource.Stop();
		atmosphericSource.Stop();
		obstacleSource.Stop();
		obstacleLoopSource.Stop();
		
	}
	
	protected void StopAmbientSounds()
	{
		
		ambientSource.Stop();
		
	}
	
	protected void PlayIngameMusic()
	{
		musicSource.volume = 0.7f;
		musicSource.clip = ingameMusic;
		SoundsManager.Instance.musicClip = ingameMusic;
		SoundsManager.Instance.PlayMusicSource(musicSource);
	}
	
	/// <summary>
	/// Cancels any pending fade-out and restores the volume first, because a completed fade leaves
	/// the source silent.
	/// </summary>
	protected void PlaySuperRunAnimationSound()
	{
		fadeOutSuperRunAnimation = false;
		animationsSource.volume = 0.7f;
		animationsSource.clip = superRun;
		SoundsManager.Instance.PlaySource(animationsSource);
	}
	
	protected void FadeOutAnimationSounds()
	{
		fadeOutSuperRunAnimation = true;
	}
	
	/// <summary>
	/// Every source is created with playOnAwake off; only the music, ambient, atmospheric and
	/// obstacle-loop sources loop.
	/// </summary>
	protected void Awake()
	{
		
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.volume = 0.7f;
		musicSource.playOnAwake = false;
		musicSource.loop = true;
		
		
		ambientSource = gameObject.AddComponent<AudioSource>();
		ambientSource.playOnAwake = false;
		ambientSource.loop = true;
		ambientSource.volume = 0.7f;
		
		atmosphericSource = gameObject.AddComponent<AudioSource>();
		atmosphericSource.playOnAwake = false;
		atmosphericSource.loop = true;
		atmosphericSource.volume = 0.7f;
		
		animationsSource = gameObject.AddComponent<AudioSource>();
		animationsSource.volume = 0.7f;
		animationsSource.playOnAwake = false;
		animationsSource.loop = false;
		
		obstacleSource = gameObject.AddComponent<AudioSource>();
		obstacleSource.volume = 0.7f;
		obstacleSource.playOnAwake = false;
		obstacleSource.loop = false;
		
		obstacleLoopSource = gameObject.AddComponent<AudioSource>();
		obstacleLoopSource.volume = 0.7f;
		obstacleLoopSource.playOnAwake = false;
		obstacleLoopSource.loop = true;
		
		bonusSource = gameObject.AddComponent<AudioSource>();
		bonusSource.volume = 0.7f;
		bonusSource.playOnAwake = false;
		bonusSource.loop = false;
		
		jingleSource = gameObject.AddComponent<AudioSource>();
		jingleSource.volume = 0.7f;
		jingleSource.playOnAwake = false;
		jingleSource.loop = false;
		
		// -1 is the idle value for loudTimer, the same value that ResetTimer writes back.
		loudTimer = -1f;
		loudInterval = 20f;
		
		gameSoundsSources = new AudioSource[gameSourcesNumber];
		
		for(int i = 0; i < gameSoundsSources.Length; i++) 
		{
			gameSoundsSources[i] = gameObject.AddComponent<AudioSource>();
			gameSoundsSources[i].playOnAwake = false;
			gameSoundsSources[i].volume = 1.0f;
			gameSoundsSources[i].loop = false;
		}
		
		fadeInMusic = false;
		fadeOutMusic = false;
		// Seeds the remembered volume so that FadeInMusic with a target above 1 has 0.7 to return
		// to even before any fade-out.
		initialMusicVolume = musicSource.volume;
		volumeToReach = 0.0f;
		
	}
	
	protected void EnableIngameSounds(bool state)
	{
		ingameSoundsEnabled = state;
	}
	
	protected void FadeIntro()
	{
		fadeIntro = true;
	}

	protected void Start()
	{			
		// Both references are found by tag. Update reads gameManager every frame, so a
		// GameManagers-tagged object must exist when Start runs.
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>();
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<AC2_Interface>();
	}
	
	protected void Update()
	{
		
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		
		if(fadeOutMusic)
		{
			// Music fades at 1.5 volume units per second, so 0.7 to 0 takes about 0.47 s.
			musicSource.volume -= deltaTime*1.5f;
			
			if(musicSource.volume <= volumeToReach) 
			{
				fadeOutMusic = false;
			}
		}
		
		if(fadeInMusic)
		{
			musicSource.volume += deltaTime* 1.5f;
			
			if(musicSource.volume >= volumeToReach)
			{ 
				fadeInMusic = false;
				// Sets the exact target so the final step does not overshoot.
				musicSource.volume = volumeToReach;
			}
		}
		
		if(fadeOutSuperRunAnimation)
		{
			// The super-run sound fades at one unit per second, from 0.7 to 0 in about 0.7 s.
			animationsSource.volume -= deltaTime;
			if(animationsSource.volume <= 0f)
			{
				fadeOutSuperRunAnimation = false;
			}
		}
		
		if(gameManager.GameState == AC2_GameManager.GameStates.WaitStart)
		{
			return;				
		}
		
	}
	
	protected void ResetTimer()
	{
		loudTimer = -1f;	
	}
	
}
