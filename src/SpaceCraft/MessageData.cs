/*
 * Asset describing one message: the text and sender ids, the year string, the message type, and
 * whether it stays on the messages screen once read.
 */
using static SpaceCraft.DataConfig;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "MessageData", menuName = "Planet Crafter/MessageData", order = 0)]
    public class MessageData : ScriptableObject
    {
        public string stringId;
        public string senderStringId;
        public string yearSent;
        public MessageType messageType;
        public bool displayOnMessagesScreenOnceRead;

        /// <summary>
        /// Hashes the raw stringId, so surrounding whitespace changes the hash even though
        /// GetStringId trims it.
        /// </summary>
        public int GetMessageHashCode()
        {
            return stringId.GetStableHashCode();
        }

        public string GetStringId()
        {
            return stringId.Trim();
        }

        public string GetSenderId()
        {
            return senderStringId.Trim();
        }

        public string GetYearSent()
        {
            return yearSent;
        }

        public bool GetDisplayOnceRead()
        {
            return displayOnMessagesScreenOnceRead;
        }

        public MessageType GetMessageType()
        {
            return messageType;
        }
    }
}
