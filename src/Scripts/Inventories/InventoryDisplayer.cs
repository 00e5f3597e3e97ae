/*
 * Shows an Inventory as a grid of clickable blocks and turns pointer clicks and gamepad actions on
 * those blocks into inventory operations. SetInventory must run first, because it caches the grid
 * and the managers that every later refresh uses. RefreshContent delays the rebuild to the end of
 * the frame. TrueRefreshContent then saves the current controller selection, rebuilds the blocks
 * through the overridable SetInventoryBlocks, and resizes the panel to match the slot count. Left
 * click or the gamepad action opens the item, right click or gamepad consume uses it, and the drop
 * icon removes the item and drops it in front of the player. The static _inventoryInteracting is
 * shared by every displayer, so only the last inventory interacted with gets its selected slot
 * back after a refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem.XR;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class InventoryDisplayer : MonoBehaviour
    {
        public GameObject iconsContainer;
        public GameObject iconMoveAll;
        public GameObject iconLogistics;
        public GroupSelector groupSelector;
        public LogisticSelector logisticSelector;

        /// <summary>
        /// The inventory being shown. It is null until SetInventory runs, and nearly every other
        /// method dereferences it.
        /// </summary>
        protected Inventory _inventory;
        protected GridLayoutGroup _grid;
        /// <summary>
        /// The panel's RectTransform size as first seen. Vector2.zero means it has not been
        /// captured yet, and every size adjustment adds to this value, not to the current size.
        /// </summary>
        protected Vector2 _originalSizeDelta;
        /// <summary>
        /// The slot index to reselect on the next rebuild. TrueRefreshContent resets it to -1, so a
        /// slot is only reselected if a gamepad handler or a captured selection sets it again
        /// before the next refresh.
        /// </summary>
        protected int _selectionIndex;
        /// <summary>
        /// Static, so it is shared across all displayers. SetInventoryBlocks restores focus only
        /// when this is null or equals its own inventory, which stops two open inventories from
        /// both grabbing controller focus.
        /// </summary>
        protected static Inventory _inventoryInteracting;

        protected LogisticManager _logisticManager;
        protected VisualsResourcesHandler _visualResourcesHandler;
        protected WindowsGamepadHandler _windowsHandlerControllers;



        //---------- SETUP INVENTORY ---------- 

        /// <summary>
        /// Handle the Setup of the inventory
        ///     - Sets the internal value for inventory
        ///     - Get the grid layout
        ///     - Sets the groudSelecot as disabled
        ///     - if the GameSetting has FreeCraft -> Activate the group selector and populate it with items  
        /// </summary>
        /// <param name="inventory"> The inventory to display</param>
        public virtual void SetInventory(Inventory inventory, bool autoSelectFirstItem = false)
        {
            _inventory = inventory;
            if(autoSelectFirstItem)
            {
                // Marks this inventory as the one being interacted with, so it may take controller
                // focus on its first rebuild.
                _inventoryInteracting = _inventory;
            }

            // SetInventoryBlocks destroys and fills this cached grid, so SetInventory has to be
            // called before any refresh.
            _grid = GetComponentInChildren<GridLayoutGroup>();

            groupSelector.gameObject.SetActive(false);
            // The group selector is only shown when running in the Unity Editor and the current
            // game settings enable free craft.
            if (Application.isEditor && Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft())
            {
                groupSelector.gameObject.SetActive(true);
                groupSelector.PopulateWithItems(GroupsHandler.GetGroupsItem());
                // Clears earlier subscribers before adding this one, so calling SetInventory more
                // than once does not stack OnGroupSelected handlers and add several items per
                // selection.
                groupSelector.groupSelectedEvent = null;
                groupSelector.groupSelectedEvent += OnGroupSelected;
            }

            if(logisticSelector != null)
            {
                // The logistic selector is optional. When it is assigned, it is bound to the same
                // inventory.
                logisticSelector.InitLogisticSelector(_inventory);
            }

            // These managers are cached here and used without null checks in TrueRefreshContent
            // and SetInventoryBlocks.
            _logisticManager = Managers.GetManager<LogisticManager>();
            _visualResourcesHandler = Managers.GetManager<VisualsResourcesHandler>();
            _windowsHandlerControllers = Managers.GetManager<WindowsGamepadHandler>();
        }


        //---------- REFRESH INVENTORY ---------- 

        public void RefreshContent()
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so
            // this also returns early after destruction. An inactive object cannot run a
            // coroutine.
            if (this == null || !this.gameObject.activeInHierarchy)
            {
                return;
            }
            // Cancels any pending rebuild, so several refresh requests in one frame become a
            // single rebuild. This also stops a pending icon-positioning coroutine, which the next
            // TrueRefreshContent starts again.
            StopAllCoroutines();
            StartCoroutine(EndOfFrameTrueRefresh());
        }
        IEnumerator EndOfFrameTrueRefresh()
        {
            // Waits for the end of the frame, after the inventory changes made during this frame
            // have been applied.
            yield return new WaitForEndOfFrame();
            TrueRefreshContent();
        }

        /// <summary>
        /// Refresh the content of the inventory
        ///     - Grab the inventory worldObjects from it
        ///     - Setup all the display settings needed for the inventory blocks
        ///     - Destroy all the content of the grid
        ///     - Loop:
        ///         - Instantiate the block
        ///         - if it has a worldObject -> display it
        ///         - if it doesn't -> nullify the UI
        /// </summary>
        public void TrueRefreshContent()
        {
            // Guards against a call on a destroyed component, for example when the delayed
            // coroutine finishes after teardown.
            if (this == null)
            {
                return;
            }
            // The selection is only saved when it is a block of this displayer that has an
            // EventGamepadAction. Its reference int becomes the slot to restore, and this
            // inventory becomes the interacting one.
            GameObject selectedObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            // If the selection is in the current InventoryDisplayer object -> save it as the last selected item
            if (selectedObject != null && selectedObject.GetComponentInParent<InventoryDisplayer>() == this &&
                selectedObject.GetComponent<EventGamepadAction>() != null)
            {
                _selectionIndex = selectedObject.GetComponent<EventGamepadAction>().GetReferenceInt();
                _inventoryInteracting = _inventory;
            }

            // Get data to display
            ReadOnlyCollection<WorldObject> inventoryWorldObjects = _inventory.GetInsideWorldObjects();

            // Manage setting to display
            GroupInfosDisplayerBlocksSwitches infosDisplayerBlockSwitches = new()
            {
                showActions = true,
                showDescription = true,
                showMultipliers = true,
                showInfos = true,
            };
            // Repeats the editor-and-free-craft check on every refresh, so the selector's
            // visibility follows the current settings.
            groupSelector.gameObject.SetActive(Application.isEditor && Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft());
            // Per-item logistic status is only computed when logistics are globally enabled and
            // this inventory's logistic entity has demand or supply groups.
            bool shouldCheckItemsLogisticsStatus = _logisticManager.GetGlobalLogisticsEnabled() && _inventory.GetLogisticEntity().HasDemandOrSupplyGroups();

            SelectableEnabler selectable = GetComponentInParent<SelectableEnabler>();
            // If no SelectableEnabler is above this displayer, the blocks count as enabled.
            bool enabled = selectable == null || selectable.SelectablesEnabled;
            
            // Refresh content
            SetInventoryBlocks(inventoryWorldObjects, infosDisplayerBlockSwitches, shouldCheckItemsLogisticsStatus, enabled);
           
            // Manage scale depending on the size of inventory
            if (_originalSizeDelta == Vector2.zero)
            {
                // Captured only once, so repeated refreshes do not add the extra width again and
                // again.
                _originalSizeDelta = this.GetComponent<RectTransform>().sizeDelta;
            }
            // Width rules, checked in this order. Exactly 45 slots adds 60 and uses 92x92 cells.
            // Any other size above 35 adds 70 and uses 76x76 cells. Sizes 29 to 35 add 50, and 28
            // or fewer keep the original width. For example, 30 slots gives original width + 50.
            if(_inventory.GetSize() == 45)
            {
                this.GetComponent<RectTransform>().sizeDelta = new Vector2(_originalSizeDelta.x + 60, _originalSizeDelta.y);
                GridLayoutGroup grid = this.GetComponentInChildren<GridLayoutGroup>();
                grid.cellSize = new Vector2(92, 92);
                grid.spacing = new Vector2(3, 3);
                grid.childAlignment = TextAnchor.UpperCenter;
            }
            else if(_inventory.GetSize() > 35)
            {
                // This also covers sizes above 45, for example 50 slots.
                this.GetComponent<RectTransform>().sizeDelta = new Vector2(_originalSizeDelta.x + 70, _originalSizeDelta.y);
                GridLayoutGroup grid = this.GetComponentInChildren<GridLayoutGroup>();
                grid.cellSize = new Vector2(76, 76);
                grid.spacing = new Vector2(3, 3);
            }
            else if (_inventory.GetSize() > 28)
            {
                this.GetComponent<RectTransform>().sizeDelta = new Vector2(_originalSizeDelta.x + 50, _originalSizeDelta.y);
            }
            else
            {
                // Cell size and spacing are not changed in this branch or the 29 to 35 branch.
                this.GetComponent<RectTransform>().sizeDelta = _originalSizeDelta;
            }
            
            // Positions the icons only after a frame, once the layout group has placed the new
            // blocks.
            SetIconsPositionRelativeToGrid();
            // Spends the saved selection, so later refreshes do not move the controller focus back
            // to this slot.
            _selectionIndex = -1;
        }


        /// <summary>
        /// Rebuilds every slot from scratch. Slot i shows inventoryWorldObjects[i] when that entry
        /// exists and is not null, and the rest are empty. Overrides may replace this layout
        /// completely.
        /// </summary>
        protected virtual void SetInventoryBlocks(ReadOnlyCollection<WorldObject> inventoryWorldObjects, GroupInfosDisplayerBlocksSwitches infosDisplayerBlockSwitches, bool shouldCheckItemsLogisticsStatus, bool enabled)
        {
            // Destroy block to make space for the updated set
            GameObjects.DestroyAllChildren(_grid.gameObject, false);

            

            // The block prefab that is cloned once for each slot.
            GameObject inventoryBlock = (_visualResourcesHandler.GetInventoryBlock());

            // Drop icons and drop actions are only offered for the active player's backpack.
            bool inventoryIsBackpack = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory() == _inventory;

            HashSet<Group> authorizedGroups = _inventory.GetAuthorizedGroups();
            // Uses the sprite of the first group the set enumerates, and null when the inventory
            // has no authorized groups. Every block gets the same icon.
            Sprite authorizedGroupSprite = authorizedGroups.Count > 0 ? _visualResourcesHandler.GetGroupItemCategoriesSprite(authorizedGroups.ElementAt(0)) : null;

            // Creates one block per slot of the inventory's size, not per item, so empty slots
            // still appear.
            for (int i = 0; i < _inventory.GetSize(); i++)
            {
                GameObject blockGameObject = GameObject.Instantiate(inventoryBlock, _grid.transform);
                InventoryBlock inventoryBlockDisplayer = blockGameObject.GetComponent<InventoryBlock>();
                inventoryBlockDisplayer.SetAuthorizedGroupIcon(authorizedGroupSprite);

                /// Setup the Inventory Displayer
                /// If has an item to display, update the UI
                if (inventoryWorldObjects.Count > i && inventoryWorldObjects[i] != null)
                {
                    WorldObject currentWorldObject = inventoryWorldObjects[i];

                    // A drop icon is shown only for items in the backpack that are neither marked
                    // cant-be-destroyed nor buildable. Non-item groups pass both checks.
                    bool showDropIcon = inventoryIsBackpack &&
                        !(currentWorldObject.GetGroup() is GroupItem groupItemDestroy && groupItemDestroy.GetCantBeDestroyed()) &&
                        !((currentWorldObject.GetGroup() as GroupItem)?.GetUsableType() == DataConfig.UsableType.Buildable);

                    inventoryBlockDisplayer.SetDisplay(currentWorldObject, infosDisplayerBlockSwitches, showDropIcon);
                    GameObject drop = inventoryBlockDisplayer.GetDropIcon();

                    // If the group is locked in the inventory, don't let it be clickable (Tools pictures in recipe or in fermentation)
                    if (!currentWorldObject.GetIsLockedInInventory())
                    {
                        // Can't add the event in the inventory block displayer because it's generated
                        // Add events to trigger the click on the X button
                        EventsHelpers.AddTriggerEvent(blockGameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, OnImageClicked, null, currentWorldObject);
                        // Unlocked items get click handlers on the block and on its drop icon. The
                        // gamepad action also records slot i and only offers drop when
                        // showDropIcon is true.
                        EventsHelpers.AddTriggerEvent(drop, UnityEngine.EventSystems.EventTriggerType.PointerClick, OnDropClicked, null, currentWorldObject);

                        // If the WorldObject can be consume via gamepad, add the event
                        blockGameObject.AddComponent<EventGamepadAction>().SetEventGamepadAction(OnActionViaGamepad, currentWorldObject.GetGroup(), currentWorldObject, 
                                i, OnConsumeViaGamepad, showDropIcon ? OnDropViaGamepad : null, null);
                    }

                    // Flags the block when the logistic manager reports the object as part of a
                    // task.
                    if(shouldCheckItemsLogisticsStatus)
                    {
                        // Update Logistic Status
                        inventoryBlockDisplayer.SetLogisticStatus(_logisticManager.WorldObjectIsInTasks(currentWorldObject));
                    }
                }
                // Else nullify the UI
                else
                {
                    // Empty slots still get a gamepad action carrying their index, but with no
                    // callbacks.
                    blockGameObject.AddComponent<EventGamepadAction>().SetEventGamepadAction(null, null, null, i, null, null, null);
                }

                blockGameObject.SetActive(true);
                if (enabled)
                {
                    // Select the associated block for Controller inputs
                    if (i == _selectionIndex && (_inventoryInteracting == null || _inventoryInteracting == _inventory))
                    {
                        // Gives controller focus back to the slot saved in _selectionIndex, but
                        // only for the inventory last interacted with, or when none is recorded.
                        _windowsHandlerControllers.SelectForController(blockGameObject, true, false, true, true, true);
                    }
                }
                else
                {
                    // When the parent SelectableEnabler disables selection, each block's
                    // Selectable stays visible but cannot be interacted with.
                    blockGameObject.GetComponentInChildren<Selectable>().interactable = false;
                }
            }
        }



        // ---------------- INTERACTIONS ----------------

        protected void OnImageClicked(EventTriggerCallbackData eventTriggerCallbackData)
        {
            // On left click
            if (eventTriggerCallbackData.pointerEventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Left)
            {
                // Left click takes the same path as the gamepad action button.
                Action(eventTriggerCallbackData.worldObject);
            }
            // On right click
            else if(eventTriggerCallbackData.pointerEventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Right)
            {
                // Right click takes the same path as gamepad consume.
                Consume(eventTriggerCallbackData.worldObject);
            }
        }
        protected void OnDropClicked(EventTriggerCallbackData eventTriggerCallbackData)
        {
            Drop(eventTriggerCallbackData.worldObject);
        }

        /// <summary>
        /// Each gamepad handler first records this inventory and the slot index, so the rebuild
        /// that follows the change can restore focus to the same slot.
        /// </summary>
        protected void OnActionViaGamepad(WorldObject worldObject, Group group, int itemIndex)
        {
            _inventoryInteracting = _inventory;
            _selectionIndex = itemIndex;
            Action(worldObject);
        }
        protected void OnConsumeViaGamepad(WorldObject worldObject, Group group, int itemIndex)
        {
            _inventoryInteracting = _inventory;
            _selectionIndex = itemIndex;
            Consume(worldObject);
        }
        protected void OnDropViaGamepad(WorldObject worldObject, Group group, int itemIndex)
        {
            _inventoryInteracting = _inventory;
            _selectionIndex = itemIndex;
            Drop(worldObject);
        }



        protected void Action(WorldObject worldObject)
        {
            // The central inventories handler decides what a click on this inventory means.
            InventoriesHandler.Instance.AnInventoryHasBeenClicked(_inventory, worldObject);
        }

        /// <summary>
        /// setting is passed through to DropOnFloor without change. Consume passes 1 for items
        /// consumed by dropping, and other callers use 0.
        /// </summary>
        protected void Drop(WorldObject worldObject, int setting = 0)
        {
            
            float posDistanceFromPlayer = 0.7f;
            // The drop point, 0.7 units along the current aim ray, is computed before removal and
            // captured by the callback. The item therefore lands where the player was aiming when
            // they clicked.
            Vector3 dropingPosition = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetAimController().GetAimRay().GetPoint(posDistanceFromPlayer);
            // Removal reports its result through a callback. The item is only placed on the floor
            // after it has been removed.
            InventoriesHandler.Instance.RemoveItemFromInventory(worldObject, _inventory, false, (success) =>
            {
                if(success)
                {
                    WorldObjectsHandler.Instance.DropOnFloor(worldObject, dropingPosition, 0, true, false, setting);
                }
                else
                {
                    // If removal fails, the inventory is checked so its display can be refreshed.
                    InventoriesHandler.Instance.CheckInventoryWatchAndDirty(_inventory);
                }
                
                
            });
        }

        /// <summary>
        /// Use the item in the inventory
        /// </summary>
        /// <param name="worldObject"></param>
        protected void Consume(WorldObject worldObject)
        {
            // Consume works by group type. Buildables become a placement ghost, and usable items
            // change player gauges or tokens.
            PlayerMainController activePlayerController = Managers.GetManager<PlayersManager>().GetActivePlayerController();

            // If constructible or buildable item -> set it as the building ghost
            if (worldObject.GetGroup() is GroupConstructible || ((worldObject.GetGroup() as GroupItem)?.GetUsableType() == DataConfig.UsableType.Buildable))
            {
                // Buildables are only placed from the player's own backpack. In any other
                // inventory the right click does nothing.
                if (Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory() != _inventory)
                {
                    return;
                }
                // Set Ghost
                activePlayerController.GetPlayerBuilder().SetNewGhost(worldObject.GetGroup(), worldObject);

                // Close inventory
                Managers.GetManager<WindowsHandler>().CloseAllWindows();
            }
            // Else if groupData
            else if (worldObject.GetGroup() is GroupItem groupItem)
            {
                // The same group value feeds drink, breath, eat and token gain.
                int groupValue = groupItem.GetGroupValue();

                // Update player status
                // Drinkable
                if (groupItem.GetUsableType() == DataConfig.UsableType.Drinkable &&
                    activePlayerController.GetGaugesHandler().Drink(groupValue))
                {
                    // The item is removed only when the gauge accepts it. If Drink returns false,
                    // the item stays in the inventory.
                    InventoriesHandler.Instance.RemoveItemFromInventory(worldObject, _inventory, true);
                }
                // Breathable
                if (groupItem.GetUsableType() == DataConfig.UsableType.Breathable &&
                    activePlayerController.GetGaugesHandler().Breath(groupValue))
                {
                    InventoriesHandler.Instance.RemoveItemFromInventory(worldObject, _inventory, true);
                }
                // Eatable
                if (groupItem.GetUsableType() == DataConfig.UsableType.Eatable &&
                    activePlayerController.GetGaugesHandler().Eat(groupValue))
                {
                    // An optional effect on the player runs only when eating succeeds, and before
                    // the item is removed.
                    if(groupItem.GetEffectOnPlayer() != null)
                    {
                        activePlayerController.GetPlayerEffects().ActivateEffect(groupItem.GetEffectOnPlayer());
                    }
                    InventoriesHandler.Instance.RemoveItemFromInventory(worldObject, _inventory, true);
                }
                // Aquire token
                if (groupItem.GetUsableType() == DataConfig.UsableType.AquireTokens)
                {
                    // Tokens have no gauge check, so this type is always consumed.
                    TokensHandler.Instance.GainTokens(groupValue);
                    InventoriesHandler.Instance.RemoveItemFromInventory(worldObject, _inventory, true);
                }

                if(groupItem.GetUsableType() == DataConfig.UsableType.ConsumeByDroping)
                {
                    // Consuming by dropping uses drop setting 1 instead of removing the item
                    // directly.
                    Drop(worldObject, 1);
                }
            }
        }


        //---------- OTHERS ----------
        public void OnSortInventory()
        {
            // Sorting and move-all are handed to the inventories handler, with this inventory as
            // the target.
            InventoriesHandler.Instance.SortInventory(_inventory);
        }
        public void OnMoveAll()
        {
            InventoriesHandler.Instance.AMoveAllInventoryHasBeenClicked(_inventory);
        }
        public void SetMoveAllDisplay(bool showMoveIcon, bool isRight)
        {
            iconMoveAll.SetActive(showMoveIcon);
            if(isRight)
            {
                Vector3 ogScale = iconMoveAll.GetComponent<RectTransform>().localScale;
                // Negating the x scale mirrors the icon. Each call with isRight true flips it
                // again, so two such calls bring back the original orientation.
                iconMoveAll.GetComponent<RectTransform>().localScale = new Vector3(ogScale.x * -1, ogScale.y, ogScale.z);
            }
        }
        public void SetLogisticsDisplay(bool showLogistics)
        {
            // Does nothing unless global logistics are enabled and both the logistics icon and the
            // selector are assigned.
            if (_logisticManager.GetGlobalLogisticsEnabled() && iconLogistics != null && logisticSelector != null)
            {
                iconLogistics.SetActive(showLogistics);

                // Keeps the gamepad handler's logistics state in line with the visible icon.
                Managers.GetManager<WindowsGamepadHandler>().SetLogisticEnabled(showLogistics);
            }
        }

        public void SetIconsPositionRelativeToGrid()
        {
            StartCoroutine(UpdateUiAfterAFrame());
        }

        IEnumerator UpdateUiAfterAFrame()
        {
            // Waits until the layout group has placed its children, so the first block's position
            // is final.
            yield return new WaitForEndOfFrame();

            // Set Icons plateform under the inventory top part
            if (GetComponentInChildren<GridLayoutGroup>() != null)
            {
                // Moves the icons container to the position of the grid's first child block.
                RectTransform rect = GetComponentInChildren<GridLayoutGroup>().transform.GetChild(0).GetComponent<RectTransform>();
                iconsContainer.GetComponent<RectTransform>().position = rect.position;
            }

        }



        public List<InventoryBlock> GetInventoryBlocks()
        {
            // Returns a new list each call, so changing it does not affect the displayer.
            return new List<InventoryBlock>(GetComponentsInChildren<InventoryBlock>());
        }

        // Group Selector
        private void OnGroupSelected(Group group)
        {



            // In free-craft editor mode, each selected group adds one new item of that group to
            // this inventory.
            InventoriesHandler.Instance.AddItemToInventory(group, _inventory, null);
        }
    }
}
