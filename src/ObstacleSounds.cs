/*
 * Plays a random clip from clips through SoundsManager on an AudioSource added in Awake, skipping
 * requests while a clip is still playing.
 */
using UnityEngine;

public class ObstacleSounds : MonoBehaviour 
{
	private AudioSource source;
	public AudioClip[] clips;
	
	void PlayObstacleSound()
	{
		if (!source.isPlaying)
		{
			source.clip = clips[Random.Range(0,clips.Length)];
			SoundsManager.Instance.PlaySource(source);
		}
	}
	
	void Awake()
	{
		source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.loop = false;
		source.volume = 1.0f;
		
	
	}
}
