// Stand-in for Unity.Netcode.Transports.UTP.UnityTransport (Netcode for GameObjects): the address and port a session would use.
using System;

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : NetworkTransport
    {
        public ConnectionAddressData ConnectionData = new ConnectionAddressData { Address = "127.0.0.1", Port = 7777 };

        [Serializable]
        public struct ConnectionAddressData
        {
            public string Address;

            public ushort Port;
        }
    }
}
