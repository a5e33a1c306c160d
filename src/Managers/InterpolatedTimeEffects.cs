using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queued slow-motion effects: each one moves the master clock's TimeMultiplier from its first
/// value to its second over its duration (engine time, so slow motion does not stretch it), then
/// the next one starts. The multiplier stays at the last value reached.
/// </summary>
public class InterpolatedTimeEffects : MonoBehaviour
{
	protected class InterpEffect
	{
		public float duration;
		public float fromMultiplier;
		public float toMultiplier;
	}

	protected Queue<InterpEffect> effects = new Queue<InterpEffect>();
	protected float effectStartTime = -1.0f;

	public void AddInterpEffect(float duration, float fromMultiplier, float toMultiplier)
	{
		InterpEffect effect = new InterpEffect();
		effect.duration = duration;
		effect.fromMultiplier = fromMultiplier;
		effect.toMultiplier = toMultiplier;
		effects.Enqueue(effect);
	}

	public void RemoveAllInterpEffects()
	{
		effects.Clear();
		effectStartTime = -1.0f;
	}

	void Update()
	{
		if (effects.Count == 0)
			return;

		InterpEffect effect = effects.Peek();
		if (effectStartTime < 0.0f)
			effectStartTime = Time.time;

		float t = effect.duration > 0.0f ? Mathf.Clamp01((Time.time - effectStartTime) / effect.duration) : 1.0f;
		TimeManager.Instance.MasterSource.TimeMultiplier = Mathf.Lerp(effect.fromMultiplier, effect.toMultiplier, t);

		if (t >= 1.0f)
		{
			effects.Dequeue();
			effectStartTime = -1.0f;
		}
	}
}
