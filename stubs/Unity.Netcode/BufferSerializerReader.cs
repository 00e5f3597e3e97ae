// Stand-in for Unity.Netcode.BufferSerializerReader (Netcode for GameObjects): the reading side of a BufferSerializer.
using System;

namespace Unity.Netcode
{
    /// <summary>
    /// Always a reader; asking it for a writer throws InvalidOperationException.
    /// </summary>
    internal struct BufferSerializerReader : IReaderWriter
    {
        private readonly FastBufferReader _reader;

        internal BufferSerializerReader(FastBufferReader reader)
        {
            _reader = reader;
        }

        public bool IsReader => true;

        public bool IsWriter => false;

        public FastBufferReader GetFastBufferReader()
        {
            return _reader;
        }

        public FastBufferWriter GetFastBufferWriter()
        {
            throw new InvalidOperationException("Cannot retrieve a FastBufferWriter from a serializer where IsWriter = false");
        }
    }
}
