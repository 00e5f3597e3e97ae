// Stand-in for Unity.Netcode.ClientRpcParams (Netcode for GameObjects): parameters of a client RPC.
namespace Unity.Netcode
{
    public struct ClientRpcParams
    {
        public ClientRpcSendParams Send;
    }
}
