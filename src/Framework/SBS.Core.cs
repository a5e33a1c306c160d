using System;
using UnityEngine;

namespace SBS.Core
{
	public class Interval<T> : DALTETEC.Core.Interval<T> where T : IComparable<T>
	{
		public new static Interval<T> Create(T start, T end)
		{
			Interval<T> interval = new Interval<T>();
			interval.Start = start;
			interval.End = end;
			return interval;
		}

		/// <summary>
		/// Interval (-inf, bound]: holds every value up to the bound.
		/// </summary>
		public static Interval<T> CreateUpperBound(T bound)
		{
			Interval<T> interval = new Interval<T>();
			interval.End = bound;
			interval.unboundedStart = true;
			return interval;
		}
	}

	// Derives from the DALTETEC tuple so that receivers typed with that name accept it.
	public class Tuple<T1, T2> : DALTETEC.Core.Tuple<T1, T2>
	{
		public Tuple(T1 first, T2 second) : base(first, second)
		{
		}
	}

	/// <summary>
	/// Game clock advanced by its owner once a frame. Pause and Resume nest: the clock stands while
	/// more pauses than resumes have been made.
	/// </summary>
	public class TimeSource
	{
		float totalTime;
		float deltaTime;
		float timeMultiplier = 1.0f;
		int pauseCount;

		public float TotalTime { get { return totalTime; } }
		public float DeltaTime { get { return deltaTime; } }
		public bool IsPaused { get { return pauseCount > 0; } }

		public float TimeMultiplier
		{
			get { return timeMultiplier; }
			set { timeMultiplier = value; }
		}

		public void Pause()
		{
			++pauseCount;
		}

		public void Resume()
		{
			if (pauseCount > 0)
				--pauseCount;
		}

		public void Advance(float realDeltaTime)
		{
			deltaTime = IsPaused ? 0.0f : realDeltaTime * timeMultiplier;
			totalTime += deltaTime;
		}
	}

	public enum BlitOpType
	{
		Draw
	}

	public class BlitOp
	{
		public BlitOpType type;
		public Texture source;
		// A negative height reads the source upside down.
		public Rect sourceRect;
		public Rect destRect;
	}

	public static class Image
	{
		/// <summary>
		/// Copies the base texture (white when its pixels cannot be read) and alpha-blends each op's
		/// source over it, mapping destRect pixels onto sourceRect.
		/// </summary>
		public static Texture2D CreateTexture(Texture baseTexture, BlitOp[] ops, TextureFormat format)
		{
			int width = baseTexture.width;
			int height = baseTexture.height;
			Texture2D result = new Texture2D(width, height, format, false);
			Texture2D baseTex2D = baseTexture as Texture2D;
			Color[] pixels;
			if (baseTex2D != null)
				pixels = baseTex2D.GetPixels();
			else
			{
				pixels = new Color[width * height];
				for (int i = 0; i < pixels.Length; ++i)
					pixels[i] = Color.white;
			}

			foreach (BlitOp op in ops)
			{
				Texture2D source = op.source as Texture2D;
				if (op.type != BlitOpType.Draw || source == null)
					continue;
				Rect s = op.sourceRect;
				Rect d = op.destRect;
				float sourceY0 = s.height < 0.0f ? s.y - s.height : s.y;
				int xMin = Mathf.Max(0, Mathf.FloorToInt(d.x));
				int xMax = Mathf.Min(width, Mathf.CeilToInt(d.x + d.width));
				int yMin = Mathf.Max(0, Mathf.FloorToInt(d.y));
				int yMax = Mathf.Min(height, Mathf.CeilToInt(d.y + d.height));
				for (int y = yMin; y < yMax; ++y)
				{
					float v = (y + 0.5f - d.y) / d.height;
					int sy = Mathf.Clamp(Mathf.FloorToInt(sourceY0 + v * s.height), 0, source.height - 1);
					for (int x = xMin; x < xMax; ++x)
					{
						float u = (x + 0.5f - d.x) / d.width;
						int sx = Mathf.Clamp(Mathf.FloorToInt(s.x + u * s.width), 0, source.width - 1);
						Color src = source.GetPixel(sx, sy);
						Color dst = pixels[y * width + x];
						Color blended = Color.Lerp(dst, src, src.a);
						blended.a = src.a + dst.a * (1.0f - src.a);
						pixels[y * width + x] = blended;
					}
				}
			}

			result.SetPixels(pixels);
			result.Apply();
			return result;
		}
	}
}
