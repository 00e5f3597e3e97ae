/*
 * Lists received messages as title blocks and shows the selected message's text and date,
 * available only once the antenna group has been constructed. DetectAntennaRange switches between
 * the in-range and out-of-range containers and, when in range, lists outer-space messages.
 * ListMessages rebuilds the list for one message type and opens the first match, which marks it
 * read. The filter buttons relist by type and select the first item so gamepad navigation has a
 * target.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class UiWindowMessages : UiWindow
    {
        public GameObject notCloseEnoughContainer;
        public GameObject closeEnoughContainer;
        public GroupDataConstructible groupAntenna;
        public float maxDistanceWithAntenna;
        public TMPro.TextMeshProUGUI textContent;
        public TMPro.TextMeshProUGUI yearContent;
        public UnityEngine.UI.GridLayoutGroup messagesTitleBlockGrid;
        public GameObject messageTitleBlock;
        public ScrollRectAutoScroll autoScroll;

        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.Messages;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            base.OnOpen();
        }

        public override void OnClose()
        {
            base.OnClose();
        }

        public void DetectAntennaRange(GameObject screen)
        {
            bool isCloseEnough = IsCloseEnoughToAntenna(screen);
            closeEnoughContainer.SetActive(isCloseEnough);
            notCloseEnoughContainer.SetActive(!isCloseEnough);
            
            if (isCloseEnough)
            {
                ListMessages();    
            }
        }

        private bool IsCloseEnoughToAntenna(GameObject screen)
        {
            // The result depends only on whether the antenna group has been constructed somewhere
            // in the world.
            return WorldObjectsHandler.Instance.HasConstructedGroup(groupAntenna);
        }

        private void ListMessages(DataConfig.MessageType messageType = DataConfig.MessageType.FromOuterSpace)
        {
            GameObjects.DestroyAllChildren(messagesTitleBlockGrid.gameObject, true);
            // Holds the handler index of the first matching message, or -1 when none match;
            // indices are the handler's, not positions in the grid.
            int firstListed = -1;
            for (int i = 0; i < MessagesHandler.Instance.GetReceivedMessageCount(); i++)
            {
                Message message = MessagesHandler.Instance.GetReceivedMessage(i);
                if (message.GetMessageData().GetMessageType() == messageType)
                {
                    firstListed = firstListed < 0 ? i : firstListed;
                    GameObject obj = Instantiate(messageTitleBlock, messagesTitleBlockGrid.transform);
                    // The block stores the message's handler index, so clicking it opens that same
                    // message.
                    obj.GetComponent<MessageTitleBlock>().SetDisplay(i, message.GetMessageData(), message.GetIsRead());
                    // Gamepad activation passes the index back as the reference int, which
                    // OnItemClickedViaGamepad forwards to ClickOnItem.
                    obj.AddComponent<EventGamepadAction>().SetEventGamepadAction(OnItemClickedViaGamepad, null, null,i);
                    var button = obj.GetComponent<UnityEngine.UI.Button>();
                    button.enabled = true; // onClick is enabled on gamepad
                }
            }
            
            if (firstListed >= 0)
            {
                ClickOnItem(firstListed); // This also calls MarkAsRead on the Message data
            }
            else
            {
                // With no messages of this type, the text fields are cleared so an earlier
                // message's text does not stay on screen.
                textContent.text = "";
                yearContent.text = "";
            }
            autoScroll.Refresh();
        }
        
        public void OnClickTypeFilterSpace()
        {
            ListMessages(DataConfig.MessageType.FromOuterSpace);
            // Select first element - purpose is avoid lost gamepad navigation by going from one category to another
            if(messagesTitleBlockGrid.transform.childCount > 0)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(messagesTitleBlockGrid.GetComponentInChildren<UnityEngine.UI.Selectable>().gameObject);
        }
        
        public void OnClickTypeFilterWorld()
        {
            ListMessages(DataConfig.MessageType.FromWorld);
            // Select first element - purpose is avoid lost gamepad navigation by going from one category to another
            if(messagesTitleBlockGrid.transform.childCount > 0)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(messagesTitleBlockGrid.GetComponentInChildren<UnityEngine.UI.Selectable>().gameObject);
        }

        /// <summary>
        /// Only the index is used; the world object and group arguments are ignored.
        /// </summary>
        private void OnItemClickedViaGamepad(WorldObject _worldObject, Group _group, int _referenceInt)
        {
            ClickOnItem(_referenceInt);
        }
        
        public void ClickOnItem(int _index)
        {
            MessagesHandler messageHandler = Managers.GetManager<MessagesHandler>(); 
            // The message is read by index from MessagesHandler.Instance, while marking it read
            // goes through the manager lookup.
            Message message = MessagesHandler.Instance.GetReceivedMessage(_index);
            string textContentString = Localization.GetLocalizedString(message.GetMessageData().GetStringId());
            // Line breaks are inserted into the localized text before display.
            textContent.text = TextHelpers.AddLineBreaksOnText(textContentString);
            yearContent.text = Readable.GetDateString(message.GetMessageData());
            messageHandler.MarkAsRead(message);
        }
    }
}
