/*
 * Runs the window that edits an inventory's logistic entity: its supply groups, demand groups and
 * priority. InitLogisticSelector must run first, because it stores the inventory and its entity.
 * Opening subscribes SetListsDisplay to the entity's OnChanged event, retrieves the entity, fills
 * both group selectors, shows the window and enables the priority inputs. Every edit changes the
 * entity and then sends it through UpdateLogisticEntity. OnCloseLogisticSelector removes
 * everything that opening added.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class LogisticSelector : MonoBehaviour
    {
        public GroupSelector groupSelectorDemand;
        public GroupSelector groupSelectorSupply;
        public GroupList groupListSupply;
        public GroupList groupListDemand;
        public GameObject windowLogistic;
        public GameObject clearDemandIcon;
        public GameObject clearSupplyIcon;
        public GameObject supplyAllIcon;
        public GameObject openIcon;
        public GameObject everythingTextGameObject;
        public TextMeshProUGUI priority;
        public Selectable initialGamepadSelection;

        /// <summary>
        /// The priority input actions are enabled and subscribed only while the window is open.
        /// </summary>
        public InputActionReference _inputPlus;
        public InputActionReference _inputMinus;

        public Action<LogisticEntity> logisticEntityChangedEvent;


        private Inventory _inventory;
        private LogisticEntity _logisticEntity;
        /// <summary>
        /// Called once when the window closes, then cleared.
        /// </summary>
        private Action _closeCallback;

        public void InitLogisticSelector(Inventory inventory)
        {
            _inventory = inventory;
            _logisticEntity = inventory.GetLogisticEntity();
            clearDemandIcon.AddComponent<EventHoverIncrease>().SetHoverGroupEvent();
            clearSupplyIcon.AddComponent<EventHoverIncrease>().SetHoverGroupEvent();
            supplyAllIcon.AddComponent<EventHoverIncrease>().SetHoverGroupEvent();
            openIcon.AddComponent<EventHoverIncrease>().SetHoverGroupEvent();

        }

        public void OnOpenLogisticSelector()
        {
            OpenLogisticSelector(null);
        }

        public void OpenLogisticSelector(Action closeCallback)
        {
            // An open window is left alone so the subscriptions below are not added twice.
            if (windowLogistic.activeSelf)
                return;

            _logisticEntity.OnChanged += SetListsDisplay;
            _closeCallback = closeCallback;

            // The selectors are filled and the window is shown only after the entity has been
            // retrieved.
            InventoriesHandler.Instance.RetrieveLogisticEntity(_inventory, () =>
            {
                SetSupplyDemandGroups();
                windowLogistic.SetActive(true);
                GamepadConfig.Instance.AddCurrentStartOnInputChange(initialGamepadSelection, (context) =>
                {
                    OnCloseLogisticSelector();
                });
                if (GamepadConfig.Instance.GetIsUsingController())
                    initialGamepadSelection.Select();

                _inputPlus.action.Enable();
                _inputPlus.action.performed += OnPriorityPlus;
                _inputMinus.action.Enable();
                _inputMinus.action.performed += OnPriorityMinus;
            });
        }

        public void OnCloseLogisticSelector()
        {
            _logisticEntity.OnChanged -= SetListsDisplay;
            windowLogistic.SetActive(false);
            _inputPlus.action.performed -= OnPriorityPlus;
            _inputPlus.action.Disable();
            _inputMinus.action.performed -= OnPriorityMinus;
            _inputMinus.action.Disable();
            GamepadConfig.Instance.PopCurrentStartOnInputChange();
            GamepadConfig.Instance.SelectCurrentDefault();
            _closeCallback?.Invoke();
            _closeCallback = null;
        }

        private void SetSupplyDemandGroups()
        {
            List<GroupItem> groupsToDisplay = GetItemsToDisplayForLogistics(ignoreLockingConditions: false);

            groupSelectorSupply.PopulateWithItems(groupsToDisplay);
            // Setting the event to null drops handlers from earlier openings, so each selection
            // adds the group only once.
            groupSelectorSupply.groupSelectedEvent = null;
            groupSelectorSupply.groupSelectedEvent += OnGroupSupplySelected;

            groupSelectorDemand.PopulateWithItems(groupsToDisplay);
            groupSelectorDemand.groupSelectedEvent = null;
            groupSelectorDemand.groupSelectedEvent += OnGroupDemandSelected;

            SetListsDisplay();
        }

        /// <summary>
        /// Skips items whose display type is AlwaysHide. Unless locks are ignored or free craft is
        /// on, it also hides an item with no instance in the world if the item is
        /// blueprint-unlocked but not unlocked globally, or if it is tied to a world unit and still
        /// locked. Items already present in the world always pass.
        /// </summary>
        private List<GroupItem> GetItemsToDisplayForLogistics(bool ignoreLockingConditions = false)
        {
            List<GroupItem> candidates = GroupsHandler.GetGroupsItem();

            List<GroupItem> groupsToDisplay = new List<GroupItem>();

            bool freeCraft = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft();

            foreach (GroupItem item in candidates)
            {
                if (item.GetLogisticDisplayType() == DataConfig.LogisticDisplayType.AlwaysHide)
                    continue;

                if (!ignoreLockingConditions)
                {
                    if (!freeCraft)
                    {
                        if (!WorldObjectsHandler.Instance.HasObjectInWorldObjects(item, false))
                        {
                            if (item.GetUnlockingInfos().GetIsUnlockedViaBlueprint() && !UnlockedGroupsHandler.Instance.IsGloballyUnlocked(item))
                                continue;

                            if (item.GetUnlockingInfos().GetWorldUnit() != DataConfig.WorldUnitType.Null && !item.GetUnlockingInfos().GetIsUnlocked())
                                continue;
                        }
                    }
                }

                groupsToDisplay.Add(item);
            }

            return groupsToDisplay;
        }

        private void SetListsDisplay()
        {
            // Both lists are rebuilt from the entity each time, so this can run on every
            // OnChanged.
            groupListSupply.ClearGrid();
            groupListDemand.ClearGrid();
            everythingTextGameObject.SetActive(false);

            if (_logisticEntity.HasDemandGroups())
            {
                foreach (Group group in _logisticEntity.GetDemandGroups())
                {
                    groupListDemand.AddGroup(group);
                }
            }

            if (_logisticEntity.HasSupplyGroups())
            {
                // Above 140 supply groups, the icons are replaced by everythingTextGameObject.
                if (this._logisticEntity.GetSupplyGroups().Count > 140)
                {
                    everythingTextGameObject.SetActive(true);
                }
                else
                {
                    foreach (Group group in _logisticEntity.GetSupplyGroups())
                    {
                        groupListSupply.AddGroup(group);
                    }
                }
            }

            // The key is built from the priority, so priority 2 reads "Ui_Logistics_Priority2" and
            // -1 reads "Ui_Logistics_Priority-1".
            priority.text = Localization.GetLocalizedString("Ui_Logistics_Priority" + _logisticEntity.GetPriority());

            // Custom priority
            if (_logisticEntity.GetPriority() > 3)
            {
                // Priorities 4 and 5 show the raw number instead of the localized text.
                priority.text = _logisticEntity.GetPriority().ToString();
            }
        }

        private void OnGroupSupplySelected(Group group)
        {
            this._logisticEntity.AddSupplyGroup(group);
            InventoriesHandler.Instance.UpdateLogisticEntity(_inventory);
        }

        private void OnGroupDemandSelected(Group group)
        {
            this._logisticEntity.AddDemandGroup(group);
            InventoriesHandler.Instance.UpdateLogisticEntity(_inventory);
        }

        public void OnClearDemand()
        {
            _logisticEntity.ClearDemandGroups();
            InventoriesHandler.Instance.UpdateLogisticEntity(_inventory);
        }

        public void OnClearSupply()
        {
            _logisticEntity.ClearSupplyGroups();
            InventoriesHandler.Instance.UpdateLogisticEntity(_inventory);
        }

        /// <summary>
        /// Fills the supply selector with every item that is not hidden, ignoring lock rules, and
        /// adds each of its groups as supply. It then repopulates the selector with the filtered
        /// list. The selector skips items without images, so those items are not added as supply.
        /// </summary>
        public void OnSupplyAll()
        {
            groupSelectorSupply.PopulateWithItems(GetItemsToDisplayForLogistics(ignoreLockingConditions: true));
            foreach (Group groupItem in groupSelectorSupply.GetAddedGroups())
            {
                this._logisticEntity.AddSupplyGroup(groupItem);
            }
            groupSelectorSupply.PopulateWithItems(GetItemsToDisplayForLogistics(ignoreLockingConditions: false));

            InventoriesHandler.Instance.UpdateLogisticEntity(_inventory);
        }

        public void OnChangePriority(int toAdd)
        {
            // The allowed range is -3..5 inclusive. A step that would leave the range is ignored,
            // so priority 5 plus 1 stays 5.
            const int MIN_PRIO = -3;
            const int MAX_PRIO = 5;

            if (this._logisticEntity.GetPriority() + toAdd < MIN_PRIO)
                return;

            if (this._logisticEntity.GetPriority() + toAdd > MAX_PRIO)
                return;

            this._logisticEntity.SetPriority(this._logisticEntity.GetPriority() + toAdd);
            InventoriesHandler.Instance.UpdateLogisticEntity(_inventory);
        }

        private void OnPriorityPlus(InputAction.CallbackContext context)
        {
            this.OnChangePriority(1);
        }

        private void OnPriorityMinus(InputAction.CallbackContext context)
        {
            this.OnChangePriority(-1);
        }

    }
}
