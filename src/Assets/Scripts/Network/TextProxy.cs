using System;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    ///<summary>
    /// This class is used as a network proxy to get or set the text of the connected game object. 
    /// It's linked to sign game deployable, that handle the text property, when sign is restored or place.
    /// </summary>
    public class TextProxy : NetworkBehaviour
    {
        /// <summary>
        /// Fixed size of 128 bytes so the text can be a network variable. Starts empty rather than
        /// default.
        /// </summary>
        private NetworkVariable<FixedString128Bytes> _text = new NetworkVariable<FixedString128Bytes>(string.Empty);
        public event Action<string> OnTextUpdate;

        private void Awake()
        {
            _text.OnValueChanged += (previous, current) =>
            {
                this.OnTextUpdate?.Invoke(current.ToString());
                // Unlike the setting proxy, the world object is looked up on this game object
                // only, not in children.
                if (this.IsServer)
                    base.GetComponent<WorldObjectAssociated>().GetWorldObject().SetText(current.ToString());
            };
        }

        public override void OnNetworkSpawn()
        {
            // In case of server, give current text to network variable and thus all client.
            if (this.IsServer)
            {
                string text = base.GetComponent<WorldObjectAssociated>().GetWorldObject().GetText();
                // A world object with no text is published as empty.
                _text.Value = text ?? string.Empty;
            }
            // Then give current value to listeners. Callback has to be called directly as no event will be get by network variable.
            this.OnTextUpdate?.Invoke(_text.Value.ToString());
        }

        /// <summary>
        /// Set text of sign game object.
        /// </summary>
        /// <param name="text">New text</param>
        public void SetText(string text)
        {
            // Cleaned before sending, so every text that reaches the server can be written into
            // the JSON save.
            text = JSONExport.CleanStringForInsertInJson(text);
            this.SetTextServerRpc(text);
        }

        /// <summary>
        /// Set text of sign game object RPC.
        /// </summary>
        /// <param name="text">New text</param>
        [ServerRpc(RequireOwnership = false)]
        private void SetTextServerRpc(string text)
        {
            if (this.NetworkManager == null || !this.NetworkManager.IsListening)
                return;
            _text.Value = text;
        }

        /// <summary>
        /// Get string representation of the text.
        /// </summary>
        /// <returns>String value of the text</returns>
        public string GetText()
        {
            return _text.Value.ToString();
        }

    }
}
