// Stand-in helper (no Unity counterpart): the UTF-8 byte work shared by the FixedString stand-ins.
using System;
using System.Text;

namespace Unity.Collections
{
    internal static unsafe class FixedStringBytes
    {
        // Writes the string as UTF-8; a string longer than the capacity is cut at the last whole character that fits.
        public static ushort Write(string source, byte* destination, int capacity)
        {
            if (string.IsNullOrEmpty(source))
            {
                return 0;
            }
            byte[] utf8 = Encoding.UTF8.GetBytes(source);
            int count = Math.Min(utf8.Length, capacity);
            if (count < utf8.Length)
            {
                while (count > 0 && (utf8[count] & 0xC0) == 0x80)
                {
                    count--;
                }
            }
            for (int i = 0; i < count; i++)
            {
                destination[i] = utf8[i];
            }
            return (ushort)count;
        }

        public static bool Equal(byte* a, byte* b, int length)
        {
            for (int i = 0; i < length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        public static int Hash(byte* bytes, int length)
        {
            HashCode hash = new HashCode();
            for (int i = 0; i < length; i++)
            {
                hash.Add(bytes[i]);
            }
            return hash.ToHashCode();
        }
    }
}
