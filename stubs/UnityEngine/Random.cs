// Stands in for the Unity engine: Random, the seeded pseudo-random numbers (deterministic from the seed).
namespace UnityEngine
{
	public static class Random
	{
		const int DefaultSeed = 12345;
		static int s_Seed = DefaultSeed;
		static System.Random s_Rng = new System.Random(DefaultSeed);

		public static int seed
		{
			get { return s_Seed; }
			set { s_Seed = value; s_Rng = new System.Random(value); }
		}

		internal static void Reset() { seed = DefaultSeed; }

		// [0, 1], both ends included
		public static float value { get { return (float)(s_Rng.Next(0, 16777217) / 16777216.0); } }

		// min <= x <= max
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// min <= x < max (min when they are equal)
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return s_Rng.Next(min, max);
			return s_Rng.Next(max + 1, min + 1);
		}
	}
}
