// Stand-in for Unity.Netcode.ServerRpcParams (Netcode for GameObjects): parameters of a server RPC (default: sent by the host, client 0).
namespace Unity.Netcode
{
    public struct ServerRpcParams
    {
        public ServerRpcReceiveParams Receive;
    }
}
