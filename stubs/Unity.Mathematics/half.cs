// Stand-in for Unity.Mathematics.half (Unity Mathematics package): a 16-bit float, the members the game calls.
using System;

namespace Unity.Mathematics
{
    /// <summary>
    /// Keeps the bit pattern of .NET's Half; equality compares bits, so +0 and -0 differ.
    /// </summary>
    public struct half : IEquatable<half>
    {
        public ushort value;

        public static explicit operator half(float v)
        {
            half h;
            h.value = BitConverter.HalfToUInt16Bits((Half)v);
            return h;
        }

        public static implicit operator float(half d)
        {
            return (float)BitConverter.UInt16BitsToHalf(d.value);
        }

        public bool Equals(half other)
        {
            return value == other.value;
        }

        public override bool Equals(object other)
        {
            return other is half h && Equals(h);
        }

        public override int GetHashCode()
        {
            return value;
        }

        public override string ToString()
        {
            return ((float)this).ToString();
        }
    }
}
