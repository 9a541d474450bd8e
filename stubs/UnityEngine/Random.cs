// Stand-in for UnityEngine.Random (Unity engine): backed by System.Random, reseeded by InitState.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Random = new System.Random();

		public static void InitState(int seed) { s_Random = new System.Random(seed); }

		// 0..1, both ends included.
		public static float value { get { return (float)(s_Random.Next(0x1000001) / (double)0x1000000); } }

		// min..max, both ends included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// min..max-1; with min > max, max+1..min; min when they are equal.
		public static int Range(int min, int max)
		{
			if (min < max)
				return s_Random.Next(min, max);
			return min > max ? min - s_Random.Next(min - max) : min;
		}
	}
}
