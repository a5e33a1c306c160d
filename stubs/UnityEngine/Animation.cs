// Stand-in for the Unity engine (legacy Animation, AnimationState, AnimationClip): clips are blank
// placeholders with no curves; only the states' playback bookkeeping (time, weight, enabled) is kept.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public sealed class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time;
		public float speed = 1f;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;

		float currentWeight;
		internal float targetWeight;
		internal float fadeSpeed;		// weight per second; 0 when no fade runs
		internal bool rewindAtZero;		// a cross-faded-out state is also rewound when it stops

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
			wrapMode = clip.wrapMode;
		}

		// Setting the weight directly cancels a running fade.
		public float weight { get { return currentWeight; } set { currentWeight = value; fadeSpeed = 0f; } }

		public float length { get { return clip.length; } }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		// fadeLength <= 0 settles the weight at once.
		internal void FadeTo(float target, float fadeLength, bool rewind)
		{
			targetWeight = target;
			rewindAtZero = rewind;
			fadeSpeed = fadeLength > 0f ? 1f / fadeLength : 0f;
			if (fadeSpeed > 0f) return;
			currentWeight = target;
			if (target <= 0f) FadedOut();
		}

		internal void Advance(float deltaTime)
		{
			if (enabled) time += speed * deltaTime;
			// A Once clip stops and rewinds at its end, as in the engine; other wrap modes play on.
			if (enabled && wrapMode == WrapMode.Once && time >= length) Stop();
			if (fadeSpeed <= 0f) return;
			currentWeight = Mathf.MoveTowards(currentWeight, targetWeight, fadeSpeed * deltaTime);
			// Lands exactly on the target despite float rounding.
			if (Mathf.Abs(targetWeight - currentWeight) < 1e-4f) currentWeight = targetWeight;
			if (currentWeight != targetWeight) return;
			fadeSpeed = 0f;
			if (currentWeight <= 0f) FadedOut();
		}

		void FadedOut()
		{
			enabled = false;
			if (rewindAtZero) time = 0f;
		}

		internal void Stop()
		{
			enabled = false;
			weight = 0f;
			time = 0f;
		}

		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
	}

	public class Animation : Behaviour, IEnumerable
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		List<AnimationState> order = new List<AnimationState>();
		AnimationClip defaultClip;
		bool autoPlayed;

		// Plays the default clip on the object's first frame, as the engine does.
		public bool playAutomatically = true;

		// The default clip; setting it also gives it a state.
		public AnimationClip clip
		{
			get { return defaultClip; }
			set
			{
				defaultClip = value;
				if (value != null && !states.ContainsKey(value.name)) AddClip(value, value.name);
			}
		}

		// An unknown name gets a blank 1-second placeholder clip.
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s))
				{
					AnimationClip placeholder = new AnimationClip();
					placeholder.name = name;
					s = Add(name, placeholder);
				}
				return s;
			}
		}

		AnimationState Add(string name, AnimationClip c)
		{
			AnimationState s = new AnimationState(name, c);
			states[name] = s;
			order.Add(s);
			return s;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s;
			if (states.TryGetValue(newName, out s)) s.clip = clip;
			else Add(newName, clip);
		}

		public IEnumerator GetEnumerator() { return order.GetEnumerator(); }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in order) if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s;
			return states.TryGetValue(name, out s) && s.enabled;
		}

		public bool Play() { return defaultClip != null && Play(defaultClip.name); }

		// Does not rewind a state that is already playing.
		public bool Play(string name)
		{
			AnimationState s = this[name];
			foreach (AnimationState o in order)
				if (o != s && o.layer == s.layer && o.enabled) o.Stop();
			s.enabled = true;
			s.weight = 1f;
			return true;
		}

		public void CrossFade(string name) { CrossFade(name, 0.3f); }

		public void CrossFade(string name, float fadeLength)
		{
			AnimationState s = this[name];
			foreach (AnimationState o in order)
				if (o != s && o.layer == s.layer && o.enabled) o.FadeTo(0f, fadeLength, true);
			if (!s.enabled)
			{
				s.enabled = true;
				s.time = 0f;
			}
			s.FadeTo(1f, fadeLength, false);
		}

		public void Blend(string name) { Blend(name, 1f, 0.3f); }
		public void Blend(string name, float targetWeight) { Blend(name, targetWeight, 0.3f); }

		public void Blend(string name, float targetWeight, float fadeLength)
		{
			AnimationState s = this[name];
			if (targetWeight <= 0f && !s.enabled) return;
			if (targetWeight > 0f) s.enabled = true;
			s.FadeTo(targetWeight, fadeLength, false);
		}

		public void Stop()
		{
			foreach (AnimationState s in order) s.Stop();
		}

		public void Stop(string name) { this[name].Stop(); }

		public void Rewind(string name) { this[name].time = 0f; }

		public void Sample() { }

		public void SyncLayer(int layer) { }

		internal override void EngineUpdate(float deltaTime)
		{
			if (!enabled) return;
			if (!autoPlayed)
			{
				autoPlayed = true;
				if (playAutomatically) Play();
			}
			foreach (AnimationState s in order) s.Advance(deltaTime);
		}

		internal override void CopiedFrom(Component original)
		{
			autoPlayed = false;
			states = new Dictionary<string, AnimationState>();
			order = new List<AnimationState>();
			foreach (AnimationState s in ((Animation)original).order)
			{
				AnimationState copy = s.Copy();
				states[copy.name] = copy;
				order.Add(copy);
			}
		}
	}
}
