// Stand-in for Unity.Mathematics.float2 (Unity Mathematics package): the members the game calls.
using System;
using System.Globalization;
using UnityEngine;

namespace Unity.Mathematics
{
    /// <summary>
    /// Only scaling by a float, subtraction and conversion from Vector2 exist here; equality
    /// compares both components exactly, so NaN never equals itself.
    /// </summary>
    public struct float2 : IEquatable<float2>
    {
        public float x;
        public float y;

        public float2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static float2 operator *(float2 a, float b)
        {
            return new float2(a.x * b, a.y * b);
        }

        public static float2 operator -(float2 a, float2 b)
        {
            return new float2(a.x - b.x, a.y - b.y);
        }

        public static implicit operator float2(Vector2 v)
        {
            return new float2(v.x, v.y);
        }

        public bool Equals(float2 other)
        {
            return x == other.x && y == other.y;
        }

        public override bool Equals(object other)
        {
            return other is float2 value && Equals(value);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "float2({0}f, {1}f)", x, y);
        }
    }
}
