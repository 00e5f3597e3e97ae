using Netcode.Transports;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The NetworkManager prefab that SessionController instantiates: both transports (the session picks one),
    // connection approval on (SessionController.ApprovalCheck answers it) and the player prefab.
    public static class NetworkManagerPrefabBuilder
    {
        public static GameObject Build(GameObject playerPrefab)
        {
            return UnityEngine.StandIn.Objects.CreatePrefab("NetworkManager", root =>
            {
                NetworkManager networkManager = root.AddComponent<NetworkManager>();
                root.AddComponent<UnityTransport>();
                root.AddComponent<SteamNetworkingSocketsTransport>();
                networkManager.NetworkConfig.ConnectionApproval = true;
                networkManager.NetworkConfig.PlayerPrefab = playerPrefab;
            });
        }
    }
}
