/*
 * Fills the message reader: the localized body with line breaks added by TextHelpers, a date
 * string built from the message, and the localized sender name.
 */
using Michsky.MUIP;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class UiWindowReader : UiWindow
    {

        public TextMeshProUGUI textPlaceholder;
        public TextMeshProUGUI datePlaceholder;
        public TextMeshProUGUI fromPlaceholder;

        public override DataConfig.UiType GetUiIdentifier() { _uiIdentifier = DataConfig.UiType.Reader; return _uiIdentifier; }

        /// <summary>
        /// Takes the message data itself; both body and sender are looked up as localization keys.
        /// </summary>
        public void SetMessageLocalizationId(MessageData _messageData)
        {
            textPlaceholder.text = TextHelpers.AddLineBreaksOnText(Localization.GetLocalizedString(_messageData.GetStringId()));
            datePlaceholder.text = Readable.GetDateString(_messageData);
            fromPlaceholder.text = Localization.GetLocalizedString(_messageData.GetSenderId());
        }
    }
}
