// Stand-in for Unity.Netcode.RpcDelivery (Netcode for GameObjects): how an RPC would travel on the wire.
namespace Unity.Netcode
{
    public enum RpcDelivery
    {
        Reliable,
        Unreliable
    }
}
