// Stand-in for Unity.Netcode.ServerRpcReceiveParams (Netcode for GameObjects): who sent a server RPC.
namespace Unity.Netcode
{
    public struct ServerRpcReceiveParams
    {
        public ulong SenderClientId;
    }
}
