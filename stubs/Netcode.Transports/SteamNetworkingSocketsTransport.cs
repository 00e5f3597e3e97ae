// Stand-in for Netcode.Transports.SteamNetworkingSocketsTransport (Netcode Steam transport): connects through Steam; Steam is not running.
using Unity.Netcode;

namespace Netcode.Transports
{
    /// <summary>
    /// The Steam sockets transport of the NetworkManager. It needs a running Steam client, which is never the case
    /// here (SteamManager.Initialized is false), so the game disables it and uses UnityTransport instead; it only
    /// keeps the Steam id of the host to join.
    /// </summary>
    public class SteamNetworkingSocketsTransport : NetworkTransport
    {
        public ulong ConnectToSteamID;
    }
}
