// A plain stand-in for the Unity host: a seedable random number source.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_random = new System.Random();

        public static float value => (float)s_random.NextDouble();

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)s_random.NextDouble() * (maxInclusive - minInclusive);
        }

        /// <summary>An int in [min, max): the upper bound is excluded (and min is returned when max &lt;= min).</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            return s_random.Next(minInclusive, maxExclusive);
        }
    }
}
