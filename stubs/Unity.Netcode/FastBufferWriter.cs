// Stand-in for Unity.Netcode.FastBufferWriter (Netcode for GameObjects): appends values as bytes to a growing buffer.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace Unity.Netcode
{
    public struct FastBufferWriter
    {
        // A reference, so that every copy of the struct writes to the same buffer.
        private readonly MemoryStream _stream;

        internal FastBufferWriter(MemoryStream stream)
        {
            _stream = stream;
        }

        internal byte[] ToArray()
        {
            return _stream.ToArray();
        }

        public void WriteValueSafe<T>(in T value) where T : unmanaged
        {
            WriteRaw(value);
        }

        public void WriteValueSafe(string s, bool oneByteChars = false)
        {
            int length = s == null ? 0 : s.Length;
            WriteRaw(length);
            if (length == 0)
            {
                return;
            }
            byte[] bytes = oneByteChars ? Encoding.Latin1.GetBytes(s) : Encoding.Unicode.GetBytes(s);
            _stream.Write(bytes, 0, bytes.Length);
        }

        // Copies the value's bytes as they lie in memory (the game only sends unmanaged values this way).
        internal void WriteRaw<T>(T value)
        {
            if (RuntimeHelpers.IsReferenceOrContainsReferences<T>())
            {
                throw new ArgumentException($"{typeof(T).Name} holds references and cannot be copied byte for byte");
            }
            byte[] bytes = new byte[Unsafe.SizeOf<T>()];
            Unsafe.WriteUnaligned(ref bytes[0], value);
            _stream.Write(bytes, 0, bytes.Length);
        }
    }
}
