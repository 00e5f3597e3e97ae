/*
 * Shows the text held by a sibling TextProxy in a TextMeshPro label, showing textWhenNull whenever
 * that text is null or empty, and passes reads and writes through to the proxy.
 */
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldObjectText : MonoBehaviour
    {
        public TextMeshProUGUI textContainer;
        public string textWhenNull = "...";

        TextProxy _proxy;

        void Start()
        {
            // Start must run before GetText, GetTextIsSet or SetText, because they all go through
            // _proxy.
            _proxy = GetComponent<TextProxy>();
            _proxy.OnTextUpdate += (string text) =>
            {
                textContainer.text = string.IsNullOrEmpty(text) ? textWhenNull : text;
            };
            textContainer.text = string.IsNullOrEmpty(_proxy.GetText()) ? textWhenNull : _proxy.GetText();
        }

        public string GetText()
        {
            return _proxy.GetText();
        }

        public bool GetTextIsSet()
        {
            return !string.IsNullOrEmpty(_proxy.GetText());
        }

        public void SetText(string text)
        {
            _proxy.SetText(text);
        }
    }
}
