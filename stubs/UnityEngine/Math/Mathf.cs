// Stand-in for Unity's UnityEngine.Mathf: float maths helpers, including a gradient-noise PerlinNoise.
using System;

namespace UnityEngine
{
    public struct Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI * 2f / 360f;
        public const float Rad2Deg = 1f / Deg2Rad;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Asin(float f) => (float)Math.Asin(f);
        public static float Acos(float f) => (float)Math.Acos(f);
        public static float Atan(float f) => (float)Math.Atan(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;

        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Round(float f) => (float)Math.Round(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);
        public static float PingPong(float t, float length) => length - Math.Abs(Repeat(t, length * 2f) - length);

        // Gradient noise on the integer lattice: smooth, repeatable, and equal to LatticeLevel at integer points,
        // the value Unity's PerlinNoise gives at integer coordinates.
        const float LatticeLevel = 0.4652731f;
        const float NoiseScale = 0.65f;
        const float Diagonal = 0.70710678f;

        public static float PerlinNoise(float x, float y)
        {
            double fx = Math.Floor(x), fy = Math.Floor(y);
            int ix = (int)fx, iy = (int)fy;
            float tx = (float)(x - fx), ty = (float)(y - fy);
            float n00 = Corner(ix, iy, tx, ty);
            float n10 = Corner(ix + 1, iy, tx - 1f, ty);
            float n01 = Corner(ix, iy + 1, tx, ty - 1f);
            float n11 = Corner(ix + 1, iy + 1, tx - 1f, ty - 1f);
            float u = Fade(tx), v = Fade(ty);
            float n = LerpUnclamped(LerpUnclamped(n00, n10, u), LerpUnclamped(n01, n11, u), v);
            // Unity's PerlinNoise may return values slightly below 0 or above 1, but this stub
            // clamps the result to 0..1. Between lattice points, its hashed gradients also give
            // different values from Unity's, so callers should not expect Unity's exact noise.
            return Clamp01(LatticeLevel + n * NoiseScale);
        }

        static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

        static float Corner(int ix, int iy, float dx, float dy)
        {
            uint h = unchecked((uint)ix * 0x8DA6B343u ^ (uint)iy * 0xD8163841u);
            h ^= h >> 13;
            h = unchecked(h * 0x5BD1E995u);
            h ^= h >> 15;
            switch (h & 7u)
            {
                case 0: return dx;
                case 1: return -dx;
                case 2: return dy;
                case 3: return -dy;
                case 4: return (dx + dy) * Diagonal;
                case 5: return (-dx + dy) * Diagonal;
                case 6: return (dx - dy) * Diagonal;
                default: return (-dx - dy) * Diagonal;
            }
        }
    }
}
