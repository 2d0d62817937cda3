// Stand-in for the Unity engine: UnityEngine.Random, backed by a System.Random whose seed InitState sets.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random r = new System.Random();
        public static void InitState(int seed) { r = new System.Random(seed); }
        // Next() is 0..int.MaxValue-1, so value takes both 0 and 1.
        public static float value => (float)(r.Next() / (double)(int.MaxValue - 1));
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        // The maximum is excluded unless it equals the minimum.
        public static int Range(int minInclusive, int maxExclusive) =>
            minInclusive < maxExclusive ? (int)r.NextInt64(minInclusive, maxExclusive) :
            minInclusive > maxExclusive ? (int)r.NextInt64(maxExclusive + 1L, minInclusive + 1L) : minInclusive;
    }
}
