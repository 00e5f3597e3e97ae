/*
 * Serializable multiplayer host settings: port and player name, with defaults.
 */
using System;
namespace SpaceCraft
{
    [Serializable]
    public class ServerConfiguration
    {
        public ushort hostPort = GameConfig.defaultMultiplayerPort;
        public string hostPlayerName = "Convict-1";
    }
}
