// Stand-in for the Unity engine (UnityEngine): Random, one global generator, seedable with InitState.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Rng = new System.Random();

        public static void InitState(int seed) => s_Rng = new System.Random(seed);

        // A float in [0, 1], both ends included.
        public static float value => (float)(s_Rng.Next() / (double)(int.MaxValue - 1));

        // A float in [min, max], both ends included.
        public static float Range(float min, float max) => min + (max - min) * value;

        // An int in [min, max): max is excluded; min when they are equal; (max, min] when max < min.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + (long)(s_Rng.NextDouble() * ((long)max - min)));
            return (int)(min - (long)(s_Rng.NextDouble() * ((long)min - max)));
        }
    }
}
