// Stand-in for Unity.Netcode.INetworkSerializable (Netcode for GameObjects): a value that writes and reads itself.
namespace Unity.Netcode
{
    public interface INetworkSerializable
    {
        void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter;
    }
}
