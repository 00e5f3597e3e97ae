// Stand-in for Unity.Netcode.NetworkVariableSerialization<T> (Netcode for GameObjects): how values of T are compared and written.
using System;
using System.Collections.Generic;

namespace Unity.Netcode
{
    internal static class NetworkVariableSerialization<T>
    {
        internal delegate void WriteDelegate(FastBufferWriter writer, in T value);

        internal delegate void ReadDelegate(FastBufferReader reader, out T value);

        internal static Func<T, T, bool> AreEqual = EqualityComparer<T>.Default.Equals;

        internal static WriteDelegate Writer;

        internal static ReadDelegate Reader;

        internal static void Write(FastBufferWriter writer, in T value)
        {
            if (UserNetworkVariableSerialization<T>.WriteValue != null)
            {
                UserNetworkVariableSerialization<T>.WriteValue(writer, value);
            }
            else if (Writer != null)
            {
                Writer(writer, value);
            }
            else if (value is INetworkSerializable serializable)
            {
                serializable.NetworkSerialize(new BufferSerializer<BufferSerializerWriter>(new BufferSerializerWriter(writer)));
            }
            else
            {
                // A type with no user, registered or INetworkSerializable serializer is copied as
                // raw bytes here and read back raw below. Netcode throws for such a type instead.
                writer.WriteRaw(value);
            }
        }

        internal static void Read(FastBufferReader reader, out T value)
        {
            if (UserNetworkVariableSerialization<T>.ReadValue != null)
            {
                UserNetworkVariableSerialization<T>.ReadValue(reader, out value);
            }
            else if (Reader != null)
            {
                Reader(reader, out value);
            }
            else if (typeof(INetworkSerializable).IsAssignableFrom(typeof(T)))
            {
                object boxed = default(T) ?? Activator.CreateInstance(typeof(T));
                ((INetworkSerializable)boxed).NetworkSerialize(new BufferSerializer<BufferSerializerReader>(new BufferSerializerReader(reader)));
                value = (T)boxed;
            }
            else
            {
                value = reader.ReadRaw<T>();
            }
        }
    }
}
