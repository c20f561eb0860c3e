// Stand-in for the Unity engine: Mathf, float maths helpers.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public const float Rad2Deg = (float)(180.0 / Math.PI);
        /// <summary>
        /// PI, Infinity, Epsilon and, below, Acos, Atan2, Sign and Approximately are internal here,
        /// out of the scripts' reach; Unity makes them public.
        /// </summary>
        internal const float PI = (float)Math.PI;
        internal const float Infinity = float.PositiveInfinity;
        internal const float Epsilon = float.Epsilon;

        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Lerp(float from, float to, float t) => from + (to - from) * Clamp01(t);
        public static float Log(float f, float p) => (float)Math.Log(f, p);
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Round(float f) => (float)Math.Round(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);

        public static int NextPowerOfTwo(int value)
        {
            int p = 1;
            while (p < value && p > 0) p <<= 1;
            return p;
        }

        internal static float Acos(float f) => (float)Math.Acos(f);
        internal static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        internal static float Sign(float f) => f >= 0f ? 1f : -1f;
        internal static bool Approximately(float a, float b) =>
            Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), 1.1754944E-38f * 8f);
    }
}
