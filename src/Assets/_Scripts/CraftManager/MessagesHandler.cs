/*
 * Keeps the networked list of received messages and a lookup of every message definition loaded
 * from Resources, keyed by hash. Clients ask the server through RPCs to add messages or mark them
 * as read. The server edits the NetworkList, and a client RPC shows a popup when a new message
 * arrives with the popup enabled.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public partial class MessagesHandler : NetworkBehaviour
    {
        /// <summary>
        /// Set on network spawn, and cleared only when that same instance is destroyed.
        /// </summary>
        public static MessagesHandler Instance;

        public List<MessageData> defaultReceivedMessages;

        private Dictionary<int, MessageData> _allAvailableMessages;
        private NetworkList<Message> _receivedMessages;

        private void Awake()
        {
            // The NetworkList is constructed in Awake so it exists before the object spawns on the
            // network.
            _receivedMessages = new NetworkList<Message>();
        }

        public override void OnNetworkSpawn()
        {
            Debug.Log("MessagesHandler: Network Spawn!");
            Instance = this;
            Init();
        }

        public override void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDestroy();
        }

        private void Init()
        {
            // Loads only once. If the first load found nothing, later calls try again.
            if (_allAvailableMessages != null && _allAvailableMessages.Count > 0)
            {
                return;
            }
            _allAvailableMessages = new Dictionary<int, MessageData>();
            MessageData[] loadedMessages = Resources.LoadAll<MessageData>("Messages/");
            foreach (var messageData in loadedMessages)
            {
                // TryAdd keeps the first definition when two share a hash.
                _allAvailableMessages.TryAdd(messageData.GetMessageHashCode(), messageData);
            }
        }

        /// <summary>
        /// Saved messages are appended as they are, without a duplicate check. Each default message
        /// then goes through the server RPC without a popup, and that RPC skips messages already
        /// present.
        /// </summary>
        public void SetReceivedMessages(List<Message> receivedMessageFromDb)
        {
            Init();
            foreach (var receivedMessage in receivedMessageFromDb)
            {
                _receivedMessages.Add(receivedMessage);
            }
            foreach (var defaultMessage in defaultReceivedMessages)
            {
                AddNewReceivedMessage(defaultMessage, false);
            }
        }

        public MessageData GetMessageData(int hashCode)
        {
            // Throws KeyNotFoundException for a hash with no loaded definition.
            return _allAvailableMessages[hashCode];
        }

        public Message GetReceivedMessage(int index)
        {
            return _receivedMessages[index];
        }

        public int GetReceivedMessageCount()
        {
            return _receivedMessages.Count;
        }

        public void MarkAsRead(Message message)
        {
            MarkAsReadServerRpc(message);
        }

        /// <summary>
        /// RequireOwnership false lets any client call this. Only the first entry equal to the
        /// given message is replaced, by a copy with isRead set.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void MarkAsReadServerRpc(Message message)
        {
            for (int i = 0; i < _receivedMessages.Count; i++)
            {
                if (_receivedMessages[i].Equals(message))
                {
                    _receivedMessages[i] = new Message { hashCode = message.hashCode, isRead = true };
                    return;
                }
            }
        }

        public void AddNewReceivedMessage(MessageData messageData, bool showPopup = true)
        {
            AddNewReceivedMessageServerRpc(messageData.GetMessageHashCode(), showPopup);
        }
        
        [ServerRpc(RequireOwnership = false)]
        private void AddNewReceivedMessageServerRpc(int hashCode, bool showPopup)
        {
            // Calls are ignored while the NetworkManager is missing or not listening.
            if (NetworkManager == null || !NetworkManager.IsListening)
            {
                return;
            }

            Init();
            // Hashes with no loaded definition are dropped.
            if (!_allAvailableMessages.ContainsKey(hashCode))
            {
                return;
            }

            // The presence check uses the explicit conversion from the hash to a Message, so the
            // result depends on how Message defines equality.
            if (!_receivedMessages.Contains((Message)hashCode))
            {
                _receivedMessages.Add(new Message { hashCode = hashCode });
                if (showPopup)
                {
                    AddNewReceivedMessageClientRpc();
                }
            }
        }

        [ClientRpc]
        private void AddNewReceivedMessageClientRpc()
        {
            if (NetworkManager == null || !NetworkManager.IsListening)
            {
                return;
            }

            Managers.GetManager<PopupsHandler>().PopupNewMessage();
        }

        /// <summary>
        /// Linear search over all definitions by string id. Returns null if none matches.
        /// </summary>
        public MessageData GetMessageDataViaId(string id)
        {
            Init();
            foreach (var messageData in _allAvailableMessages)
            {
                if (messageData.Value.GetStringId() == id)
                {
                    return messageData.Value;
                }
            }
            return null;
        }
    }
}
