// Stand-in for Unity.Netcode.NetworkClient (Netcode for GameObjects): a connected client and its player object.
namespace Unity.Netcode
{
    public class NetworkClient
    {
        public ulong ClientId;

        public NetworkObject PlayerObject;
    }
}
