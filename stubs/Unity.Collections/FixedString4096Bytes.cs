// Stand-in for Unity.Collections.FixedString4096Bytes (Unity Collections package): a UTF-8 string of at most 4094 bytes held inline, the members the game calls.
using System;
using System.Text;

namespace Unity.Collections
{
    /// <summary>
    /// Holds up to 4094 UTF-8 bytes inline; equality, hashing and ToString use only the first
    /// length bytes, and it compares only with its own size or a string.
    /// </summary>
    public unsafe struct FixedString4096Bytes : IEquatable<FixedString4096Bytes>
    {
        private const int Capacity = 4094;

        private ushort _length;
        private fixed byte _bytes[Capacity];

        public FixedString4096Bytes(string source)
        {
            this = default;
            fixed (byte* destination = _bytes)
            {
                _length = FixedStringBytes.Write(source, destination, Capacity);
            }
        }

        public static implicit operator FixedString4096Bytes(string b)
        {
            return new FixedString4096Bytes(b);
        }

        public static bool operator ==(FixedString4096Bytes a, FixedString4096Bytes b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(FixedString4096Bytes a, FixedString4096Bytes b)
        {
            return !a.Equals(b);
        }

        public bool Equals(FixedString4096Bytes other)
        {
            fixed (byte* mine = _bytes)
            {
                return _length == other._length && FixedStringBytes.Equal(mine, other._bytes, _length);
            }
        }

        public bool Equals(string other)
        {
            // A null string counts as empty here, so a default value equals null, unlike Unity,
            // where comparing with a null string gives false.
            return string.Equals(ToString(), other ?? string.Empty, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            if (obj is FixedString4096Bytes fixedString)
            {
                return Equals(fixedString);
            }
            return obj is string text && Equals(text);
        }

        public override int GetHashCode()
        {
            fixed (byte* mine = _bytes)
            {
                return FixedStringBytes.Hash(mine, _length);
            }
        }

        public override string ToString()
        {
            fixed (byte* mine = _bytes)
            {
                return Encoding.UTF8.GetString(mine, _length);
            }
        }
    }
}
