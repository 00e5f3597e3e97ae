// Stand-in for Unity.Netcode.BufferSerializer<T> (Netcode for GameObjects): hands a serializable value its reader or writer.
namespace Unity.Netcode
{
    /// <summary>
    /// Offers only the side flags and the raw reader or writer, none of the SerializeValue methods.
    /// </summary>
    public struct BufferSerializer<TReaderWriter> where TReaderWriter : IReaderWriter
    {
        private readonly TReaderWriter _implementation;

        internal BufferSerializer(TReaderWriter implementation)
        {
            _implementation = implementation;
        }

        public bool IsReader => _implementation.IsReader;

        public bool IsWriter => _implementation.IsWriter;

        public FastBufferReader GetFastBufferReader()
        {
            return _implementation.GetFastBufferReader();
        }

        public FastBufferWriter GetFastBufferWriter()
        {
            return _implementation.GetFastBufferWriter();
        }
    }
}
