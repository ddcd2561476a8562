/* Stand-in for UnityEngine.Random (Unity engine random numbers): Range with Unity's bounds and value. */
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Random = new System.Random();

        // Float range: min and max both inclusive.
        public static float Range(float min, float max)
        {
            if (max < min) { float t = min; min = max; max = t; }
            float r = (float)s_Random.NextDouble();
            float v = min + (max - min) * r;
            return v > max ? max : v;
        }

        // Int range: min inclusive, max exclusive; returns min when max <= min (max exclusive the other way too).
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max > min) return s_Random.Next(min, max);
            return max + 1 + s_Random.Next(0, min - max);
        }

        // A float in [0, 1], both inclusive.
        public static float value { get { return Range(0f, 1f); } }
    }
}
