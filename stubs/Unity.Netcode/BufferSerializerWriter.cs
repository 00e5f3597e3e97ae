// Stand-in for Unity.Netcode.BufferSerializerWriter (Netcode for GameObjects): the writing side of a BufferSerializer.
using System;

namespace Unity.Netcode
{
    /// <summary>
    /// Always a writer; asking it for a reader throws InvalidOperationException.
    /// </summary>
    internal struct BufferSerializerWriter : IReaderWriter
    {
        private readonly FastBufferWriter _writer;

        internal BufferSerializerWriter(FastBufferWriter writer)
        {
            _writer = writer;
        }

        public bool IsReader => false;

        public bool IsWriter => true;

        public FastBufferReader GetFastBufferReader()
        {
            throw new InvalidOperationException("Cannot retrieve a FastBufferReader from a serializer where IsReader = false");
        }

        public FastBufferWriter GetFastBufferWriter()
        {
            return _writer;
        }
    }
}
