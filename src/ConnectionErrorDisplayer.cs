/*
 * Shows the last network disconnect reason in a text field when the scene starts, prefixed with a
 * localized error label, and clears the text ten seconds later.
 */
using System;
using TMPro;
using UnityEngine;
using Unity.Mathematics;
using Unity.Collections;
using Unity.Netcode;

namespace SpaceCraft
{
    public class ConnectionErrorDisplayer : MonoBehaviour
    {
        [SerializeField] private TMP_Text _text;
        
        private void Start()
        {
            // Nothing is shown if the text field or network manager is missing, or if there is no
            // disconnect reason to report.
            if(_text != null && NetworkManager.Singleton != null && !string.IsNullOrEmpty(NetworkManager.Singleton.DisconnectReason)) 
            {
                // The disconnect reason string is itself used as the localization key.
                _text.text = Localization.GetLocalizedString("MENU_Network_Error") + ": " + Localization.GetLocalizedString(NetworkManager.Singleton.DisconnectReason);
                // Invoke finds HideText by its name string, so renaming that method would stop the
                // text from being cleared.
                Invoke("HideText",10f);
            }
        }

        private void HideText()
        {
            _text.text = String.Empty;
        }
    }
}
