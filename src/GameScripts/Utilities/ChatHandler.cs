/*
 * Carries chat between players and runs slash commands locally. Ordinary text goes to the server
 * through a ServerRpc, which relays it with the sender's client id to all clients. Each client
 * looks up that id's player data and raises OnChatMessageReceived. Service messages are raised
 * only on the local peer, with no player data, and join and leave notices reach other clients
 * through ClientRpcs. Commands are looked up in a table filled on spawn, and the server-only
 * commands answer other peers with a permission message.
 */
using System.Collections.Generic;
using System.Text;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Serialization;

namespace SpaceCraft
{
    public class ChatHandler : NetworkBehaviour
    {
        /// <summary>
        /// Set on network spawn and null until then.
        /// </summary>
        public static ChatHandler Instance;

        public event System.Action<PlayerData?, string> OnChatMessageReceived;

        private Dictionary<string, System.Action<string>> _commands = new();
        /// <summary>
        /// One builder is reused by every command and cleared at the start of each.
        /// </summary>
        private StringBuilder _builder = new();

        public override void OnNetworkSpawn()
        {
            Debug.Log("ChatHandler: Network Spawn!");
            Instance = this;

            _commands.Add("/help", CommandHelp);
            _commands.Add("/list", CommandList);
            _commands.Add("/listAll", CommandListAll);
            _commands.Add("/listall", CommandListAll);
            _commands.Add("/kick", CommandKick);
            _commands.Add("/remove", CommandRemove);
        }

        /// <summary>
        /// Any client may call this, not only the owner. The server passes the sender's id along so
        /// that receivers can show who wrote the message.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        void SendChatMessageServerRpc(string message, ServerRpcParams rpcParams = default)
        {
            ReceiveChatMessageClientRpc(rpcParams.Receive.SenderClientId, message);
        }

        public void SendChatMessage(string message)
        {
            if (message.StartsWith('/'))
            {
                // The first space splits the command from its parameters, so "/kick 3" gives
                // "/kick" and "3". With no space, the whole text is the command.
                int index = message.IndexOf(' ');
                string command = message;
                string parameters = string.Empty;

                if (index != -1)
                {
                    command = message.Substring(0, index);
                    parameters = message.Substring(index + 1);
                }

                // Matching is exact and case-sensitive, which is why both /listAll and /listall
                // are registered. An unknown command falls through and is sent as chat.
                if (_commands.ContainsKey(command))
                {
                    _commands[command].Invoke(parameters);
                    return;
                }
            }

            SendChatMessageServerRpc(message);
        }

        public void SendServiceMessage(string message)
        {
            // A null sender marks the message as a system notice rather than a player's message.
            OnChatMessageReceived?.Invoke(null, message);
        }

        [ClientRpc]
        void ReceiveChatMessageClientRpc(ulong from, string message)
        {
            OnChatMessageReceived?.Invoke(PlayersDataManager.Instance.GetPlayerData(from), message);
        }

        public void DispatchServicePlayerJoinedMessage(string playerName, ulong id)
        {
            // The id is given to NetworkUtils.GetAllButSenderClientParams to pick the clients that
            // receive the notice.
            ReceiveServicePlayerJoinedMessageClientRpc(playerName, NetworkUtils.GetAllButSenderClientParams(id));
        }

        [ClientRpc]
        void ReceiveServicePlayerJoinedMessageClientRpc(string playerName, ClientRpcParams clientRpcParams = default)
        {
            SendServiceMessage(playerName + " " + Localization.GetLocalizedString("Game_Join"));
        }

        public void DispatchServicePlayerLeftMessage(string playerName, ulong id)
        {
            ReceiveServicePlayerLeftMessageClientRpc(playerName, NetworkUtils.GetAllButSenderClientParams(id));
        }

        [ClientRpc]
        void ReceiveServicePlayerLeftMessageClientRpc(string playerName, ClientRpcParams clientRpcParams = default)
        {
            SendServiceMessage(playerName + " " + Localization.GetLocalizedString("Game_Left"));
        }

        void CommandHelp(string parameters)
        {
            _builder.Clear();
            _builder.Append("/list\n");
            _builder.Append("/listAll (Server Only)\n");
            _builder.Append("/kick <list id or name> (Server Only)\n");
            _builder.Append("/remove <name> (Server Only)\n");

            SendServiceMessage(_builder.ToString());
        }

        void CommandList(string parameters)
        {
            _builder.Clear();

            for (int i = 0; i < PlayersDataManager.Instance.GetPlayerDataCount(); i++)
            {
                PlayerData playerData = PlayersDataManager.Instance.GetPlayerDataAtIndex(i);
                // Each line reads "id - name", and lines are joined by newlines with no trailing
                // newline.
                if (i > 0)
                    _builder.Append('\n');

                _builder.Append(playerData.id);
                _builder.Append(" - ");
                _builder.Append(playerData.name);
            }

            SendServiceMessage(_builder.ToString());
        }

        void CommandListAll(string parameters)
        {
            if (IsServer)
            {
                // Lists names from the PlayersManager all-time list, not only the players who are
                // connected.
                Dictionary<ulong, string> allPLayers = Managers.GetManager<PlayersManager>().GetAllTimeListOfPlayers();
                bool first = true;
                _builder.Clear();
                foreach (KeyValuePair<ulong, string> pair in allPLayers)
                {
                    if (!first)
                        _builder.Append('\n');
                    first = false;
                    _builder.Append(pair.Value);
                }


                SendServiceMessage(_builder.ToString());
            }
            else
            {
                SendServiceMessage("ListAll " + Localization.GetLocalizedString("ChatConsole_PermissionError"));
            }
        }

        void CommandKick(string parameters)
        {
            if (IsServer)
            {
                for (int j = 0; j < PlayersDataManager.Instance.GetPlayerDataCount(); j++)
                {
                    PlayerData playerData =
                        PlayersDataManager.Instance.GetPlayerDataAtIndex(j);

                    // Matches by exact id text or exact name, so one call can disconnect several
                    // players who share a name.
                    if (string.CompareOrdinal(playerData.id.ToString(), parameters) == 0 ||
                        string.CompareOrdinal(playerData.name.ToString(), parameters) == 0)
                    {
                        // The client that owns this handler is never disconnected.
                        if (playerData.id != OwnerClientId)
                            NetworkManager.Singleton.DisconnectClient(playerData.id);
                    }
                }
            }
            else
            {
                SendServiceMessage("Kick " + Localization.GetLocalizedString("ChatConsole_PermissionError"));
            }
        }

        void CommandRemove(string parameters)
        {
            if (IsServer)
            {
                CommandKick(parameters);

                // After the kick, saved data is removed unless the name is the local player's own.
                // Only the first saved state with that exact name is removed, and nothing is
                // reported when none matches.
                if (string.CompareOrdinal(parameters, Managers.GetManager<PlayersManager>().GetActivePlayerController().playerName) != 0)
                {
                    var lastLoadedPlayerData = Managers.GetManager<SavedDataHandler>().GetLastLoadedPlayerData();

                    foreach (JsonablePlayerState savedPlayerState in lastLoadedPlayerData)
                    {
                        if (string.CompareOrdinal(savedPlayerState.name, parameters) == 0)
                        {
                            Managers.GetManager<SavedDataHandler>().RemovePlayerStateData(savedPlayerState.id);
                            SendServiceMessage(parameters + " data removed from DB!");
                            return;
                        }
                    }
                }

            }
            else
            {
                SendServiceMessage("Remove " + Localization.GetLocalizedString("ChatConsole_PermissionError"));
            }
        }
    }
}
