using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays every game source through the sound and music switches. Turning sounds off silences
/// what it played; turning music back on plays musicClip again on the last music source.
/// </summary>
public class SoundsManager : MonoBehaviour
{
	protected static SoundsManager instance;

	public AudioClip musicClip;

	protected bool soundsActive = true;
	protected bool musicActive = true;
	protected AudioSource musicSource;
	protected List<AudioSource> playedSources = new List<AudioSource>();

	public static SoundsManager Instance { get { return Persistent.Instance(ref instance); } }

	public bool SoundsActive
	{
		get { return soundsActive; }
		set
		{
			soundsActive = value;
			if (!soundsActive)
			{
				foreach (AudioSource source in playedSources)
				{
					if (source != null) source.Stop();
				}
				playedSources.Clear();
			}
		}
	}

	public bool MusicActive
	{
		get { return musicActive; }
		set
		{
			musicActive = value;
			if (musicSource == null)
				return;
			if (musicActive)
			{
				musicSource.clip = musicClip;
				musicSource.Play();
			}
			else
			{
				musicSource.Stop();
			}
		}
	}

	public void PlaySource(AudioSource source)
	{
		if (!soundsActive || source == null)
			return;
		source.Play();
		playedSources.RemoveAll(s => s == null || !s.isPlaying);
		playedSources.Add(source);
	}

	public void PlayMusicSource(AudioSource source)
	{
		musicSource = source;
		if (musicActive)
			source.Play();
	}

	void StopMusicSource()
	{
		if (musicSource != null)
			musicSource.Stop();
	}
}
