// Stand-in for Unity.Netcode.INetworkSerializeByMemcpy (Netcode for GameObjects): marks a struct copied byte for byte.
namespace Unity.Netcode
{
    public interface INetworkSerializeByMemcpy
    {
    }
}
