// Stand-in for the Unity engine (UnityEngine maths: Random): written from the game's calls, not the engine's source.
using System;

namespace UnityEngine
{
	// Seeded with 0 by default so runs are repeatable.
	public static class Random
	{
		static int s_Seed;
		static global::System.Random s_Rng = new global::System.Random(0);

		public static int seed
		{
			get { return s_Seed; }
			set { s_Seed = value; s_Rng = new global::System.Random(value); }
		}

		public static float value { get { return (float)s_Rng.NextDouble(); } }

		public static float Range(float min, float max)
		{
			return min + (float)s_Rng.NextDouble() * (max - min);
		}

		// max is excluded; gives min when max <= min.
		public static int Range(int min, int max)
		{
			return max <= min ? min : s_Rng.Next(min, max);
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, 2f * MathF.PI);
				float r = MathF.Sqrt(Math.Max(0f, 1f - z * z));
				return new Vector3(r * MathF.Cos(angle), r * MathF.Sin(angle), z);
			}
		}

	}
}
