// Stand-in for Unity.Netcode.NetworkConfig (Netcode for GameObjects): the NetworkManager's settings.
using System;
using UnityEngine;

namespace Unity.Netcode
{
    [Serializable]
    public class NetworkConfig
    {
        public GameObject PlayerPrefab;

        public bool ConnectionApproval;

        public byte[] ConnectionData = new byte[0];

        public NetworkTransport NetworkTransport;
    }
}
