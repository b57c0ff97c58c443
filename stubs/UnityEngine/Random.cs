// Stand-in for the Unity engine (UnityEngine): Random.
namespace UnityEngine
{
    public static class Random
    {
        static int _seed = 12345;
        static System.Random _rng = new System.Random(_seed);
        /// <summary>Reseeds the generator (tests use it to get repeatable draws).</summary>
        internal static int seed { get => _seed; set { _seed = value; _rng = new System.Random(value); } }
        /// <summary>In [0, 1].</summary>
        public static float value => (float)_rng.Next(0, 16777217) / 16777216f;
        /// <summary>min inclusive, max inclusive.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;
        /// <summary>min inclusive, max exclusive; returns min when max &lt;= min.</summary>
        public static int Range(int min, int max) => max > min ? _rng.Next(min, max) : min;
    }
}
