// Stand-in for Unity.Netcode.ClientRpcSendParams (Netcode for GameObjects): which clients a client RPC targets.
using Unity.Collections;

namespace Unity.Netcode
{
    public struct ClientRpcSendParams
    {
        public NativeArray<ulong>? TargetClientIdsNativeArray;
    }
}
