// Stand-in for the Unity engine (AudioSource, AudioClip): silent; a source only tracks whether its
// clip would still be playing.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }

		AudioClip() { }

		// For the host: a blank clip of the given length in seconds.
		public static AudioClip Create(string name, float length)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.length = length;
			return c;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float minDistance = 1f;
		public float panLevel = 1f;

		float vol = 1f;
		bool playing;
		float playedTime;

		public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }

		public bool isPlaying { get { return playing; } }

		// Restarts from 0 when already playing; a null clip does nothing.
		public void Play()
		{
			if (clip == null) return;
			playing = true;
			playedTime = 0f;
		}

		public void Stop()
		{
			playing = false;
			playedTime = 0f;
		}

		internal override void EngineUpdate(float deltaTime)
		{
			if (!playing) return;
			playedTime += deltaTime;
			if (clip == null || (!loop && playedTime >= clip.length)) Stop();
		}

		internal override void CopiedFrom(Component original) { Stop(); }
	}
}
