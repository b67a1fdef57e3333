// Stand-in for the Unity engine: Random, deterministic (a seeded System.Random that the host resets between runs).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random(0);

        // Called by EngineHost.Reset so every run draws the same numbers.
        internal static void Reset(int seed) { s_Rng = new System.Random(seed); }

        // 0..1, both ends included.
        public static float value { get { return (float)(s_Rng.Next(0, 16777217) / 16777216.0); } }

        // min..max, both ends included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // min..max-1 (max excluded); min when max <= min.
        public static int Range(int min, int max) { return max > min ? s_Rng.Next(min, max) : min; }
    }
}
