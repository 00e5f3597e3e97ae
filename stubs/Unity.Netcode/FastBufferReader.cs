// Stand-in for Unity.Netcode.FastBufferReader (Netcode for GameObjects): reads back values written by a FastBufferWriter.
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace Unity.Netcode
{
    /// <summary>
    /// Reads a byte array front to back through a cursor that all copies share; a string comes as
    /// an int length, then Latin-1 or UTF-16 bytes, as FastBufferWriter writes it.
    /// </summary>
    public struct FastBufferReader
    {
        // A reference, so that every copy of the struct reads from the same position.
        private readonly Cursor _cursor;

        internal FastBufferReader(byte[] data)
        {
            _cursor = new Cursor { Data = data };
        }

        public void ReadValueSafe<T>(out T value) where T : unmanaged
        {
            value = ReadRaw<T>();
        }

        public void ReadValueSafe(out string s, bool oneByteChars = false)
        {
            int length = ReadRaw<int>();
            int byteCount = oneByteChars ? length : length * 2;
            Reserve(byteCount);
            s = oneByteChars
                ? Encoding.Latin1.GetString(_cursor.Data, _cursor.Position, byteCount)
                : Encoding.Unicode.GetString(_cursor.Data, _cursor.Position, byteCount);
            _cursor.Position += byteCount;
        }

        internal T ReadRaw<T>()
        {
            if (RuntimeHelpers.IsReferenceOrContainsReferences<T>())
            {
                throw new ArgumentException($"{typeof(T).Name} holds references and cannot be read byte for byte");
            }
            int size = Unsafe.SizeOf<T>();
            Reserve(size);
            T value = Unsafe.ReadUnaligned<T>(ref _cursor.Data[_cursor.Position]);
            _cursor.Position += size;
            return value;
        }

        private void Reserve(int byteCount)
        {
            if (_cursor.Position + byteCount > _cursor.Data.Length)
            {
                throw new OverflowException("Reading past the end of the buffer");
            }
        }

        private sealed class Cursor
        {
            public byte[] Data;
            public int Position;
        }
    }
}
