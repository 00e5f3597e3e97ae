/*
 * A message entry holding only a read flag and the stable hash of its data's string id, so it can
 * be copied byte for byte over the network. The data itself is looked up by hash through
 * MessagesHandler.
 */
using Unity.Netcode;
using Unity.Collections;
using System;

namespace SpaceCraft
{
    public struct Message : IEquatable<Message>, INetworkSerializeByMemcpy
    {
        public bool isRead;
        public int hashCode;

        public Message(MessageData messageData, bool isRead = false)
        {
            this.isRead = isRead;
            this.hashCode = messageData.GetMessageHashCode();
        }

        public bool GetIsRead()
        {
            return isRead;
        }
        public void SetIsRead(bool isRead)
        {
            this.isRead = isRead;
        }
        public MessageData GetMessageData()
        {
            return MessagesHandler.Instance.GetMessageData(hashCode);
        }

        /// <summary>
        /// Equality compares only the hash, so read and unread copies of one message are equal.
        /// </summary>
        public bool Equals(Message other)
        {
            return hashCode == other.hashCode;
        }

        public static implicit operator int(Message e)
        {
            return e.hashCode;
        }

        /// <summary>
        /// Converting from an int gives an unread message with that hash.
        /// </summary>
        public static implicit operator Message(int e)
        {
            return new Message
            {
                hashCode = e
            };
        }
    }
}
