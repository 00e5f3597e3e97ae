// Stand-in for Unity.Netcode.NetworkTransport (Netcode for GameObjects): base of the transports a NetworkManager can use (no wire here).
using UnityEngine;

namespace Unity.Netcode
{
    public abstract class NetworkTransport : MonoBehaviour
    {
    }
}
