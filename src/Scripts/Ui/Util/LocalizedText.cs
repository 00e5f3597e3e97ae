using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    // Shows on the text component beside it the translation of textId in the chosen language.
    public class LocalizedText : MonoBehaviour
    {
        public string textId;

        private void OnEnable()
        {
            UpdateTranslation();
        }

        public void ChangeTextId(string newTextId)
        {
            textId = newTextId;
        }

        public void UpdateTranslation()
        {
            TMP_Text text = GetComponent<TMP_Text>();
            if (text != null && !string.IsNullOrEmpty(textId))
            {
                text.text = Localization.GetLocalizedString(textId);
            }
        }
    }
}
