// Stand-in for the Unity engine: Random, a seedable generator (System.Random) with the engine's ranges.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int seedValue = Environment.TickCount;
		static System.Random generator = new System.Random(Random.seedValue);

		public static int seed
		{
			get
			{
				return Random.seedValue;
			}
			set
			{
				Random.seedValue = value;
				Random.generator = new System.Random(value);
			}
		}

		// 0 to 1, both included.
		public static float value
		{
			get { return Random.generator.Next(0, (1 << 24) + 1) / (float)(1 << 24); }
		}

		// min to max, both included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * Random.value;
		}

		// min included, max excluded (min when they are equal; with max below min, in (max, min]).
		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return (int)(min + (long)(Random.generator.NextDouble() * ((long)max - min)));
			}
			if (min > max)
			{
				return (int)(min - (long)(Random.generator.NextDouble() * ((long)min - max)));
			}
			return min;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f)
					{
						return v;
					}
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
					float sqr = v.sqrMagnitude;
					if (sqr <= 1f && sqr > 1e-6f)
					{
						return v / (float)Math.Sqrt(sqr);
					}
				}
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 v = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f)
					{
						return v;
					}
				}
			}
		}
	}
}
