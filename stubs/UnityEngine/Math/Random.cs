// Stands in for UnityEngine.Random: a seeded, repeatable random number source (xorshift128).
namespace UnityEngine
{
	public static class Random
	{
		static uint s0, s1, s2, s3;

		static Random() { InitState(12345); }

		// Re-seeds the source; the same seed gives the same sequence.
		public static void InitState(int seed)
		{
			uint s = (uint)seed;
			s0 = s; s1 = s * 1812433253u + 1u; s2 = s1 * 1812433253u + 1u; s3 = s2 * 1812433253u + 1u;
			if ((s0 | s1 | s2 | s3) == 0) s3 = 1u;
		}

		static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1; s1 = s2; s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		// In [0, 1], both ends included.
		public static float value => (Next() & 0xFFFFFF) / (float)0xFFFFFF;

		// In [min, max], both ends included.
		public static float Range(float min, float max) => min + (max - min) * value;

		// In [min, max): max is excluded; min when the range is empty.
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			return min + (int)((long)(Next() % (uint)System.Math.Abs((long)max - min)) * System.Math.Sign((long)max - min));
		}
	}
}
