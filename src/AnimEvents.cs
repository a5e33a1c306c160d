/*
 * Provides public methods that start particle emitters matched by name and play clips on
 * inspector-assigned AudioSources through SoundsManager.Instance. Because of ExecuteInEditMode,
 * Awake also runs in the editor. There it sets every assigned source to full volume, non-looping
 * and not playing on awake.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimEvents : MonoBehaviour
{
	
	public ParticleSystem[] emitters;
	public bool UseSingleSourceForEmitter;
	
	public AudioSource[] audioSources;
	public AudioSource singleSource;
	public AudioClip[] audioClips;
	public AudioClip singleClip;
	
				
	
	
	// Use this for initialization
	void Awake()
	{
		
		if (audioSources != null) 
		{
			foreach(AudioSource a in audioSources)
			{
				a.volume =1.0f;
				a.playOnAwake = false;
				a.loop = false;
			}
		}

		
		if (singleSource != null) 
		{
			singleSource.volume = 1.0f;
			singleSource.loop = false;
			singleSource.playOnAwake = false;
		}
				
	}
	
	void Start (){
	}
	
	/// <summary>
	/// Plays every emitter whose name matches. With UseSingleSourceForEmitter set, singleClip is
	/// triggered once per match.
	/// </summary>
	public void PlayEmitter(string name)
	{
		foreach(ParticleSystem p in this.emitters)
		{
			if(p.name == name)
			{				
				p.Play();
				
				if (UseSingleSourceForEmitter)
				{
					singleSource.clip = singleClip;
					SoundsManager.Instance.PlaySource(singleSource);
				}
			}
		}
	}
	
	void EmitterSound()
	{
		
	}
	
	/// <summary>
	/// Gives a random clip to the first idle source and stops; when every source is busy, nothing
	/// plays.
	/// </summary>
	public void PlayRandomClip()
	{
		
		if (audioSources != null) 
		{
			foreach(AudioSource source in audioSources)
			{
				if(!source.isPlaying)
				{
					source.clip = audioClips[Random.Range(0, audioClips.Length)];
					SoundsManager.Instance.PlaySource(source);
					return;
				}
			}
		}
	}
	
	public void PlaySingleClip()
	{
		
		if (singleSource != null) 
		{
			singleSource.clip = singleClip;
			SoundsManager.Instance.PlaySource(singleSource);

		}
		
		
	}

	/// <summary>
	/// Every source receives and plays the same clip.
	/// </summary>
	public void PlaySound(int clipIndex)
	{
		foreach(AudioSource source in audioSources)
		{
			source.clip = audioClips[clipIndex];
			SoundsManager.Instance.PlaySource(source);
		}
		
	}
	
	
	/// <summary>
	/// Expects "sourceIndex,clipIndex", so "1,3" plays clip 3 on source 1. An entry that fails to
	/// parse becomes 0, and fewer than two entries make res[1] out of range.
	/// </summary>
	public void PlaySourceSound(string SourceClip)
	{
		string[] cad = SourceClip.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
		int[] res = new int[cad.Length];
		
		
		for(int i = 0; i <res.Length; i++)
		{
			int.TryParse(cad[i], out res[i]);
			
		}
		
		audioSources[res[0]].clip = audioClips[res[1]];
		SoundsManager.Instance.PlaySource(audioSources[res[0]]);
		
	}
	
	
	void OnReset()
	{
		foreach(ParticleSystem p in this.emitters)
		{
			p.Stop();
		}
	}
	
}
