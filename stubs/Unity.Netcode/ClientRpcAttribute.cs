// Stand-in for Unity.Netcode.ClientRpcAttribute (Netcode for GameObjects): marks a method the game calls as a client RPC (here a direct call).
using System;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
        public RpcDelivery Delivery = RpcDelivery.Reliable;
    }
}
