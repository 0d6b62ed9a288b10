// Stand-in for UnityEngine.Random: a seeded pseudo-random source (fixed default seed, so runs repeat).
namespace UnityEngine
{
    public static class Random
    {
        const int DefaultSeed = 12345;
        static System.Random rng = new System.Random(DefaultSeed);

        // Restores the default seed (the stand-in engine's Reset calls it).
        internal static void StubReset() { rng = new System.Random(DefaultSeed); }

        // A float in [0, 1], both ends included.
        public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));

        // A float between min and max, both included.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // An int in [min, max); min when they are equal; in (max, min] when max is below min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return (int)rng.NextInt64(minInclusive, maxExclusive);
            if (minInclusive > maxExclusive) return (int)(minInclusive - rng.NextInt64(0, (long)minInclusive - maxExclusive));
            return minInclusive;
        }
    }
}
