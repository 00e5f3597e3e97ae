/*
 * A two-pane inventory window: the player's inventory on the left and a container's on the right.
 * It has optional extras, a loading indicator, a hover info box and setting widgets for each
 * setting type, which are hidden on open and shown by the calls that configure them. Subclasses
 * can override SetInventories and SetUsefullInfos and can read _inventoryRight. Closing stops only
 * the right inventory's display.
 */
using System;
using UnityEngine;


namespace SpaceCraft
{
    public class UiWindowContainer : UiWindow
    {
        public GameObject playerInventoryContainer;
        public GameObject containerInventoryContainer;
        public UiShowGameObjectsOnHover uIInfosHover;
        public GroupLoadingDisplayer groupLoadingDisplayer;
        [Tooltip("Leave this null to use standart inventory displayer")]
        public InventoryDisplayer specialInventoryDisplayer;

        private Inventory _inventoryLeft;
        /// <summary>
        /// Protected so subclasses can reach the container side; it is also the only display
        /// stopped in OnClose.
        /// </summary>
        protected Inventory _inventoryRight;

        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.Container;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            if(groupLoadingDisplayer != null)
            {
                groupLoadingDisplayer.gameObject.SetActive(false);
            }

            if (uIInfosHover != null)
            {
                uIInfosHover.gameObject.SetActive(false);
            }

            base.OnOpen();
        }

        public virtual void SetInventories(Inventory inventoryLeft, Inventory inventoryRight, bool hideLogistics)
        {
            _inventoryLeft = inventoryLeft;
            _inventoryRight = inventoryRight;
            // Both panes are drawn here; the right pane passes !hideLogistics and the optional
            // special displayer, while the left pane passes no displayer.
            inventoryLeft.DisplayIn(playerInventoryContainer, true, false, false, false, null);
            inventoryRight.DisplayIn(containerInventoryContainer, true, true, !hideLogistics, true, specialInventoryDisplayer);
        }

        public void SetGroupLoading(bool show, Group group, bool rotate, Sprite imageToShow = null)
        {
            // Windows without a loading displayer ignore the call.
            if(groupLoadingDisplayer == null)
            {
                return;
            }

            groupLoadingDisplayer.gameObject.SetActive(show);
            groupLoadingDisplayer.SetDisplayLoadingGroup(group, rotate, imageToShow);
        }

        public void SetSettingsData(Action<int> callback, int currentValue, DataConfig.UiSettingType uiSettingType)
        {
            // Passing true includes inactive settings, which matters because every setting is
            // turned off here and an earlier call may have left them hidden. Example: with widgets
            // of two types, asking for one type leaves only the widgets of that type active, each
            // given the callback and value.
            var settings = GetComponentsInChildren<UiContainerSetting>(true);
            foreach (var setting in settings)
            {
                setting.gameObject.SetActive(false);
                if (setting.GetSettingType() == uiSettingType)
                {
                    setting.gameObject.SetActive(true);
                    setting.SetUiSettingWorldObject(callback, currentValue);
                }
            }
        }

        /// <summary>
        /// Empty in the base window; subclasses override it.
        /// </summary>
        public virtual void SetUsefullInfos(GameObject machine, DataConfig.CraftableIn craftableIdentifier)
        {

        }

        public void SetHoversInfosText(string localizationId)
        {
            if(uIInfosHover == null)
            {
                return;
            }

            // Searches inactive children too, since OnOpen hides the hover box.
            LocalizedText text = uIInfosHover.GetComponentInChildren<LocalizedText>(true);
            if(text == null)
            {
                return;
            }

            uIInfosHover.gameObject.SetActive(true);
            // The hover target is shown with its info box closed.
            uIInfosHover.SetInfosBoxVisibility(false);

            text.ChangeTextId(localizationId);
            text.UpdateTranslation();
        }

        public Inventory GetOtherInventory(Inventory inventory)
        {
            // Any inventory other than the left one, including an unrelated one, gets the left
            // inventory back.
            if(inventory == _inventoryLeft)
            {
                return _inventoryRight;
            }

            return _inventoryLeft;
        }

        public override void OnClose()
        {
            _inventoryRight?.StopDisplay();
            base.OnClose();
        }

        public GameObject GetContainerInventory()
        {
            return containerInventoryContainer;
        }
    }
}
