/*
 * Plays the player's sounds through SoundsManager on four AudioSources that Start adds at runtime:
 * one for one-shot actions, one looping source for sliding, one for voices and one for footsteps.
 * Footsteps pick a random clip by ground type, and mud overrides that choice. Effort grunts are
 * thinned out by a fixed pattern, and the fall cry plays once per life. The enums choose the clip
 * in PlayPlayerSound and PlayPlayerVoice. Start must run before any play method, because the
 * sources and the kinematics and mud components are fetched there.
 */
using UnityEngine;

public class PlayerSounds : MonoBehaviour {
	
	public AudioClip[] genericFootSteps;
	public AudioClip[] woodFoosteps;
	public AudioClip[] mudFoosteps;
	public AudioClip[] soilFoosteps;
	public AudioClip[] snowFoosteps;
	public AudioClip grab;
	public AudioClip jump;
	public AudioClip[] landings;
	public AudioClip swish;
	public AudioClip[] ouch;
	public AudioClip[] effort;
	public AudioClip fall;
	public AudioClip slide;
	
	public AudioClip landingMud;
	
	protected PlayerKinematics kinematics;
	protected MudController mudContr;
	protected AudioSource playerAudioSource;
	protected AudioSource playerVoices;
	protected AudioSource playerFootstepsSource;
	protected AudioSource playerLoopAudioSource;
	protected bool footstepPlayed;
	
	protected bool fallPlayed;
	
	protected int effortIndex;
	/// <summary>
	/// Effort pattern: an effort clip plays only where the entry is 3, which happens at 6 of the 19
	/// positions.
	/// </summary>
	protected int[] effortToPlay = new int[] {2, 0, 3, 1, 0, 3, 1, 3, 2, 0, 1, 2, 3, 0, 1, 2, 1, 3, 3 };
	
	public enum PlayerSoundType { grab, jump, landing, landingMud, swish};
	public enum PlayerVoicesType { ouch, effort, fall};

	void OnRespawn() {
		fallPlayed = false;
	}
	
	void PlayPlayerFootstep () {
		// A wood ground type picks a wood clip and missing ground properties pick a generic one.
		// Being in mud then replaces either choice.
		if (genericFootSteps.Length > 0) {
			if (kinematics.CurrentGroundProperties != null) {
				if (kinematics.CurrentGroundProperties.groundType == GroundProperties.GroundType.wood)
					playerFootstepsSource.clip = woodFoosteps[Random.Range (0, woodFoosteps.Length)];
			} else
				playerFootstepsSource.clip = genericFootSteps[Random.Range (0, genericFootSteps.Length)];
			
			if (mudContr.IsInMud)
				playerFootstepsSource.clip = mudFoosteps[Random.Range(0, mudFoosteps.Length)];
			
			SoundsManager.Instance.PlaySource (playerFootstepsSource);
		}
	}
	
	void PlayPlayerSound (PlayerSoundType sound) {
		switch (sound) {
		case PlayerSoundType.grab:
			playerAudioSource.clip = grab;
			break;
		case PlayerSoundType.jump:
			playerAudioSource.clip = jump;
			break;
		case PlayerSoundType.swish:
			playerAudioSource.clip = swish;
			break;
		case PlayerSoundType.landing:
			playerAudioSource.clip = landings[Random.Range(0, landings.Length)];
			break;
		case PlayerSoundType.landingMud:
			playerAudioSource.clip = landingMud;
			break;
		}
		SoundsManager.Instance.PlaySource (playerAudioSource);
	}
	
	void PlayPlayerVoice(PlayerVoicesType voiceType) {
		switch (voiceType) {
		case PlayerVoicesType.effort:
			// The index advances on every call and wraps by the array length. For example, an
			// index of 21 reads entry 2, which is 3, so a random effort clip plays.
			if (effortToPlay[effortIndex++ % effortToPlay.Length] == 3) {
				playerVoices.clip = effort[Random.Range(0, effort.Length)];
				SoundsManager.Instance.PlaySource(playerVoices);
			}
			break;
		case PlayerVoicesType.ouch:
			playerVoices.clip = ouch[Random.Range(0, ouch.Length)];
			SoundsManager.Instance.PlaySource(playerVoices);
			break;
		case PlayerVoicesType.fall:
			// The fall cry plays only once until OnRespawn clears fallPlayed.
			if (!fallPlayed) {
				fallPlayed = true;
				playerVoices.clip = fall;
				SoundsManager.Instance.PlaySource(playerVoices);
			}
			break;
		}
	}

	void PlayPlayerLoopSource() {
		// The slide clip starts only when the loop is idle, so repeated calls don't restart it
		// each frame.
		if(!playerLoopAudioSource.isPlaying) {
			playerLoopAudioSource.clip = slide;
			SoundsManager.Instance.PlaySource(playerLoopAudioSource);
		}
	}
	
	void StopPlayerLoopSource() {
		playerLoopAudioSource.Stop();
	}
	
	void  Start () {
		footstepPlayed = false;
		
		// Each sound category gets its own source, so assigning a new clip to one source leaves
		// sounds on the others untouched.
		playerAudioSource = gameObject.AddComponent<AudioSource>();
		playerAudioSource.playOnAwake = false;
		playerAudioSource.loop = false;
		playerAudioSource.volume = 1.0f;
		
		playerLoopAudioSource = gameObject.AddComponent<AudioSource>();
		playerLoopAudioSource.playOnAwake = false;
		playerLoopAudioSource.loop = true;
		playerLoopAudioSource.volume = 1.0f;
		
		playerVoices = gameObject.AddComponent<AudioSource>();
		playerVoices.playOnAwake = false;
		playerVoices.loop = false;
		playerVoices.volume = 1.0f;
		
		playerFootstepsSource = gameObject.AddComponent<AudioSource>();
		playerFootstepsSource.playOnAwake = false;
		playerFootstepsSource.loop = false;
		playerFootstepsSource.volume = 1.0f;
		
		kinematics = gameObject.GetComponent<PlayerKinematics>();
		mudContr = gameObject.GetComponent<MudController>();
		
		// The random start offset stops every session from grunting in the same rhythm.
		effortIndex = Random.Range(0, effortToPlay.Length);
	}
}
