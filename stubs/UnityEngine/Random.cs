// Stand-in for the Unity engine: Random (seedable pseudo random numbers).
using System;

namespace UnityEngine
{
    public static partial class Random
    {
        static System.Random s_rng = new System.Random();

        public static float value => (float)s_rng.NextDouble();
        // float range is inclusive of both ends, int range excludes max (as the engine does).
        public static float Range(float min, float max) => min + (max - min) * (float)s_rng.NextDouble();
        public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
    }
}
