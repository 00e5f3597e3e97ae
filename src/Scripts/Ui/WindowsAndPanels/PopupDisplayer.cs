/*
 * Shows one popup at a time by setting its image and text, activating itself and the nearest
 * parent canvas, and scheduling its own deactivation after the popup's display time. Its active
 * state is what PopupsHandler reads to decide whether a new popup may be shown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class PopupDisplayer : MonoBehaviour
    {
        public Image iconContainer;
        public TextMeshProUGUI textPlaceholder;

        public void Pop(PopupData _popupData)
        {
            iconContainer.sprite = _popupData.icon;
            textPlaceholder.text = _popupData.text;
            gameObject.SetActive(true);
            GetComponentsInParent<Canvas>(true)[0].gameObject.SetActive(true);
            Invoke("HideAfterDelay", _popupData.displayTime);
        }

        private void HideAfterDelay()
        {
            gameObject.SetActive(false);
        }

        public void HideNow()
        {
            gameObject.SetActive(false);
        }

        public bool GetIsActivePopup()
        {
            return gameObject.activeSelf;
        }
    }
}
