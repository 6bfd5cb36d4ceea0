// Stand-in for UnityEngine.Random (System.Random, reseeded by Engine.Reset so runs repeat; int max exclusive, float max inclusive).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random _rng = new System.Random();
        internal static void Reset() => _rng = new System.Random(0);
        public static float value => (float)_rng.NextDouble();
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : _rng.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)_rng.NextDouble() * (maxInclusive - minInclusive);
    }
}
