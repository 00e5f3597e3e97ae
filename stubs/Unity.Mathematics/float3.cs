// Stand-in for Unity.Mathematics.float3 (Unity Mathematics package): the members the game calls.
using System;
using System.Globalization;
using UnityEngine;

namespace Unity.Mathematics
{
    /// <summary>
    /// Only subtraction and two-way conversion with Vector3 exist here; equality compares each
    /// component exactly, so NaN never equals itself.
    /// </summary>
    public struct float3 : IEquatable<float3>
    {
        public float x;
        public float y;
        public float z;

        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static float3 operator -(float3 a, float3 b)
        {
            return new float3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static implicit operator float3(Vector3 v)
        {
            return new float3(v.x, v.y, v.z);
        }

        public static implicit operator Vector3(float3 v)
        {
            return new Vector3(v.x, v.y, v.z);
        }

        public bool Equals(float3 other)
        {
            return x == other.x && y == other.y && z == other.z;
        }

        public override bool Equals(object other)
        {
            return other is float3 value && Equals(value);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "float3({0}f, {1}f, {2}f)", x, y, z);
        }
    }
}
