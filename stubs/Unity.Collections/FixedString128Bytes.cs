// Stand-in for Unity.Collections.FixedString128Bytes (Unity Collections package): a UTF-8 string of at most 126 bytes held inline, the members the game calls.
using System;
using System.Text;

namespace Unity.Collections
{
    public unsafe struct FixedString128Bytes : IEquatable<FixedString128Bytes>
    {
        private const int Capacity = 126;

        private ushort _length;
        private fixed byte _bytes[Capacity];

        // A string longer than the capacity is cut at the last whole character that fits.
        public FixedString128Bytes(string source)
        {
            this = default;
            if (string.IsNullOrEmpty(source))
            {
                return;
            }
            byte[] utf8 = Encoding.UTF8.GetBytes(source);
            int count = Math.Min(utf8.Length, Capacity);
            if (count < utf8.Length)
            {
                while (count > 0 && (utf8[count] & 0xC0) == 0x80)
                {
                    count--;
                }
            }
            fixed (byte* destination = _bytes)
            {
                for (int i = 0; i < count; i++)
                {
                    destination[i] = utf8[i];
                }
            }
            _length = (ushort)count;
        }

        // The length in UTF-8 bytes.
        public int Length => _length;

        public static implicit operator FixedString128Bytes(string b)
        {
            return new FixedString128Bytes(b);
        }

        public static bool operator ==(FixedString128Bytes a, FixedString128Bytes b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(FixedString128Bytes a, FixedString128Bytes b)
        {
            return !a.Equals(b);
        }

        public bool Equals(FixedString128Bytes other)
        {
            if (_length != other._length)
            {
                return false;
            }
            fixed (byte* mine = _bytes)
            {
                for (int i = 0; i < _length; i++)
                {
                    if (mine[i] != other._bytes[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public bool Equals(string other)
        {
            return string.Equals(ToString(), other ?? string.Empty, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            if (obj is FixedString128Bytes fixedString)
            {
                return Equals(fixedString);
            }
            return obj is string text && Equals(text);
        }

        public override int GetHashCode()
        {
            HashCode hash = new HashCode();
            fixed (byte* mine = _bytes)
            {
                for (int i = 0; i < _length; i++)
                {
                    hash.Add(mine[i]);
                }
            }
            return hash.ToHashCode();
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
