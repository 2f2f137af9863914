// Stand-in for Unity's Random (engine, not rebuilt): global generator; setting seed restarts it, so a seed gives the same sequence.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int _seed = Environment.TickCount;
		/// <summary>
		/// This stub draws from System.Random, so a seed repeats this stub's own sequence but not
		/// the numbers Unity gives for that seed.
		/// </summary>
		static System.Random _rng = new System.Random(_seed);

		public static int seed
		{
			get { return _seed; }
			set { _seed = value; _rng = new System.Random(value); }
		}

		public static float value { get { return _rng.Next(0, 0x1000001) / 16777216f; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			if (min < max) return min + (int)(_rng.NextDouble() * ((long)max - min));
			if (min > max) return min - (int)(_rng.NextDouble() * ((long)min - max));
			return min;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 v;
				do v = insideUnitSphere;
				while (v.sqrMagnitude < 1E-06f);
				return v.normalized;
			}
		}
	}
}
