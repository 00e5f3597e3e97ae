// Stand-in for Unity.Netcode.NetworkVariableSerializationTypedInitializers (Netcode for GameObjects): registers how each network type is compared and written.
using System;
using System.Collections.Generic;

namespace Unity.Netcode
{
    public static class NetworkVariableSerializationTypedInitializers
    {
        public static void InitializeSerializer_UnmanagedByMemcpy<T>() where T : unmanaged
        {
            NetworkVariableSerialization<T>.Writer = (FastBufferWriter writer, in T value) => writer.WriteValueSafe(value);
            NetworkVariableSerialization<T>.Reader = (FastBufferReader reader, out T value) => reader.ReadValueSafe(out value);
        }

        public static void InitializeSerializer_FixedString<T>() where T : unmanaged, IEquatable<T>
        {
            // A fixed string is a length and its bytes inside one unmanaged struct: copied as it is.
            InitializeSerializer_UnmanagedByMemcpy<T>();
        }

        // The generated file passes a struct holding arrays here, so only "struct" is asked of T.
        public static void InitializeSerializer_UnmanagedINetworkSerializable<T>() where T : struct, INetworkSerializable
        {
            NetworkVariableSerialization<T>.Writer = (FastBufferWriter writer, in T value) =>
            {
                T copy = value;
                copy.NetworkSerialize(new BufferSerializer<BufferSerializerWriter>(new BufferSerializerWriter(writer)));
            };
            NetworkVariableSerialization<T>.Reader = (FastBufferReader reader, out T value) =>
            {
                value = default;
                value.NetworkSerialize(new BufferSerializer<BufferSerializerReader>(new BufferSerializerReader(reader)));
            };
        }

        public static void InitializeEqualityChecker_UnmanagedIEquatable<T>() where T : unmanaged, IEquatable<T>
        {
            NetworkVariableSerialization<T>.AreEqual = (a, b) => a.Equals(b);
        }

        // The generated file also passes a struct holding arrays here, so only "struct" is asked of T.
        public static void InitializeEqualityChecker_UnmanagedValueEquals<T>() where T : struct
        {
            NetworkVariableSerialization<T>.AreEqual = EqualityComparer<T>.Default.Equals;
        }

        public static void InitializeEqualityChecker_ManagedIEquatable<T>() where T : class, IEquatable<T>
        {
            NetworkVariableSerialization<T>.AreEqual = (a, b) => a == null ? b == null : b != null && a.Equals(b);
        }
    }
}
