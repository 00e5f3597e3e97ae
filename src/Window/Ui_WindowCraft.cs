/*
 * Lists the item recipes a given crafter can make and crafts the one the player clicks. SetCrafter
 * must be called first; it stores the crafter and whether crafting is allowed, then rebuilds the
 * grid from the available item groups that crafter can make. A left click or the gamepad action
 * crafts either into the world or into the inventory and closes the windows on success; a right
 * click or the gamepad pin adds the recipe to the pinned list. The last group crafted into the
 * inventory is remembered so a chain-craft hint can be shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    public class UiWindowCraft : UiWindow
    {
        public GridLayoutGroup grid;

        private ActionCrafter sourceCrafter;
        private bool canCraft;
        /// <summary>
        /// Set only by a successful inventory craft that closes the window, and compared on the
        /// next craft.
        /// </summary>
        private Group previousGroupCrafted;

        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.Craft;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            base.OnOpen();
        }

        public void SetCrafter(ActionCrafter _crafter, bool _canCraft)
        {
            sourceCrafter = _crafter;
            canCraft = _canCraft;
            CreateGrid();
        }

        private void CreateGrid()
        {
            // Old icons are destroyed first, so calling SetCrafter again replaces the grid instead
            // of adding to it.
            GameObjects.DestroyAllChildren(grid.gameObject, false);
            var groups = GroupsHandler.GetGroupsItem();
            var switches = new GroupInfosDisplayerBlocksSwitches
            {
                showDescription = true,
                showRecipe = true,
                showMultipliers = true,
                showInfos = true,
                showIngredientsFromEquipment = true
            };
            var everythingUnlocked = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetEverythingUnlocked();
            foreach (var group in groups)
            {
                // A group passes if it is unlocked, if the settings unlock everything, or if it is
                // globally unlocked.
                if (!group.GetUnlockingInfos().GetIsUnlocked() && !everythingUnlocked && !group.GetIsGloballyUnlocked())
                {
                    continue;
                }
                // Groups marked hidden in crafters show only when the settings unlock everything.
                if (group.GetHideInCrafter() && everythingUnlocked==false)
                {
                    continue;
                }

                // Only groups that this crafter's identifier can craft get an icon.
                if (group.CanBeCraftedIn(sourceCrafter.GetCrafterIdentifier()))
                {
                    GameObject imageGameObject = new GameObject();
                    var image = imageGameObject.AddComponent<Image>();
                    image.sprite = group.GetImage();

                    var hover = imageGameObject.AddComponent<EventHoverShowGroup>();
                    hover.SetHoverGroupEvent(group, switches);

                    var hoverIncrease = imageGameObject.AddComponent<EventHoverIncrease>();
                    hoverIncrease.SetHoverGroupEvent();

                    EventsHelpers.AddTriggerEvent(imageGameObject, EventTriggerType.PointerClick,
                        OnImageClicked, group);

                    var eventTrigger = imageGameObject.AddComponent<EventGamepadAction>();
                    eventTrigger.SetEventGamepadAction(OnImageClickedViaGamepad, group, null, callBackPin:OnImagePinnedViaGamepad);
                    
                    imageGameObject.transform.SetParent(grid.transform);
                    // Scale is reset after SetParent, which by default keeps the world scale
                    // instead.
                    image.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    imageGameObject.SetActive(true);

                    Managers.GetManager<WindowsGamepadHandler>().SelectForController(imageGameObject, false, Managers.GetManager<CanvasPinedRecipes>().GetIsPinPossible());
                }
            }
        }

        private void OnImageClicked(EventTriggerCallbackData _eventTriggerCallbackData)
        {
            if (_eventTriggerCallbackData.pointerEventData.button == PointerEventData.InputButton.Left)
            {
                Craft((GroupItem)_eventTriggerCallbackData.group);
            }
            else if (_eventTriggerCallbackData.pointerEventData.button == PointerEventData.InputButton.Right)
            {
                Managers.GetManager<CanvasPinedRecipes>().AddPinedRecipe(_eventTriggerCallbackData.group);
            }
        }

        private void OnImageClickedViaGamepad(WorldObject _worldObject, Group _group, int itemIndex)
        {
            Craft((GroupItem)_group);
        }
        
        private void OnImagePinnedViaGamepad(WorldObject worldObject, Group group, int referenceInt)
        {
            Managers.GetManager<CanvasPinedRecipes>().AddPinedRecipe(group);
        }

        private void Craft(GroupItem _group)
        {
            var everythingUnlocked = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetEverythingUnlocked();
            // With canCraft false, clicks do nothing unless the settings unlock everything.
            if(!canCraft && !everythingUnlocked)
            {
                return;
            }
                
            PlayerMainController player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            if(_group.GetCraftedInWorld())
            {
                // Holding the accessibility key keeps the window open after a successful craft, so
                // more can be made without reopening it.
                if (CraftManager.TryToCraftInWorld(sourceCrafter, player, _group) == true && !player.GetPlayerInputDispatcher().IsPressingAccessibilityKey())
                {
                    CloseAll();
                }
            }
            else if(CraftManager.TryToCraftInInventory(sourceCrafter, player, _group) == true && !player.GetPlayerInputDispatcher().IsPressingAccessibilityKey())
            {
                // Example: crafting the same item into the inventory twice in a row with mouse and
                // keyboard shows a cursor hint for 3 seconds; with a controller the hint never
                // shows.
                if(previousGroupCrafted == _group && GamepadConfig.Instance.GetIsUsingController()==false)
                {
                    Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_Infos_chain_craft", 3f);
                }
                previousGroupCrafted = _group;
                CloseAll();
            }
        }
    }
}
