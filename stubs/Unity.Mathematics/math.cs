// Stand-in for Unity.Mathematics.math (Unity Mathematics package): the functions the game calls.
using System;

namespace Unity.Mathematics
{
    public static class math
    {
        public const float EPSILON = 1.1920929e-7f;

        public static int abs(int x)
        {
            // Math.Abs throws OverflowException for int.MinValue, while Unity.Mathematics gives
            // int.MinValue back unchanged.
            return Math.Abs(x);
        }

        public static float abs(float x)
        {
            return Math.Abs(x);
        }

        public static float3 abs(float3 x)
        {
            return new float3(Math.Abs(x.x), Math.Abs(x.y), Math.Abs(x.z));
        }

        public static int min(int x, int y)
        {
            return x < y ? x : y;
        }

        /// <summary>
        /// When y is NaN, this min and the float max at 531 return y, which is NaN.
        /// Unity.Mathematics returns x in that case.
        /// </summary>
        public static float min(float x, float y)
        {
            return x < y ? x : y;
        }

        public static int max(int x, int y)
        {
            return x > y ? x : y;
        }

        public static uint max(uint x, uint y)
        {
            return x > y ? x : y;
        }

        public static float max(float x, float y)
        {
            return x > y ? x : y;
        }

        public static float clamp(float x, float a, float b)
        {
            return max(a, min(b, x));
        }

        // Not clamped: t outside [0, 1] extrapolates.
        public static float lerp(float x, float y, float s)
        {
            return x + s * (y - x);
        }

        public static float round(float x)
        {
            return (float)Math.Round(x);
        }

        public static float floor(float x)
        {
            return (float)Math.Floor(x);
        }

        public static float ceil(float x)
        {
            return (float)Math.Ceiling(x);
        }

        public static float dot(float3 x, float3 y)
        {
            return x.x * y.x + x.y * y.y + x.z * y.z;
        }

        public static float lengthsq(float2 x)
        {
            return x.x * x.x + x.y * x.y;
        }

        public static float lengthsq(float3 x)
        {
            return dot(x, x);
        }

        public static float length(float3 x)
        {
            return (float)Math.Sqrt(dot(x, x));
        }

        public static float distancesq(float3 x, float3 y)
        {
            return lengthsq(x - y);
        }

        public static float distance(float2 x, float2 y)
        {
            return (float)Math.Sqrt(lengthsq(x - y));
        }

        public static float distance(float3 x, float3 y)
        {
            return length(x - y);
        }
    }
}
