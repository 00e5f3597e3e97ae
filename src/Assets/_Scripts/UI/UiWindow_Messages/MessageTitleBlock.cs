/*
 * One clickable row of the messages window, showing the sender and a read or unread icon. It
 * stores its list index so a click can tell UiWindowMessages which message to open. It then plays
 * a select sound and switches to the read icon locally, without waiting for the networked list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

namespace SpaceCraft
{
    public class MessageTitleBlock : MonoBehaviour, IPointerDownHandler
    {
        public TextMeshProUGUI title;
        public GameObject notReadIcon;
        public GameObject readIcon;

        private int indexInList;

        public void SetDisplay(int _index, MessageData _messageData, bool _isRead)
        {
            indexInList = _index;
            // "<br>" is a TextMeshPro line break, so the localized sender appears under the
            // localized prefix.
            title.text = Localization.GetLocalizedString("Message_From") + "<br>" +
                         Localization.GetLocalizedString(_messageData.GetSenderId());
            readIcon.SetActive(_isRead);
            notReadIcon.SetActive(!_isRead);

            gameObject.AddComponent<EventAudio>().SetUiHoverAudio();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            ((UiWindowMessages)Managers.GetManager<WindowsHandler>().GetWindowViaUiId(DataConfig.UiType.Messages)).ClickOnItem(indexInList);
            Managers.GetManager<GlobalAudioHandler>().PlayUiSelectElement();

            notReadIcon.SetActive(false);
            readIcon.SetActive(true);
        }
    }
}
