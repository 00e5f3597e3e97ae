// Stand-in for Unity.Netcode.ServerRpcAttribute (Netcode for GameObjects): marks a method the game calls as a server RPC (here a direct call).
using System;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
        public RpcDelivery Delivery = RpcDelivery.Reliable;
    }
}
