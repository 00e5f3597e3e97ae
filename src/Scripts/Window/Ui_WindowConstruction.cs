/*
 * Builds the construction menu. On open it fills each GroupListGridDisplayer under the window with
 * icons for the constructible groups of its category that are available, and on close it destroys
 * them. A left click or the gamepad action hands the group to the player's builder as a ghost and
 * closes the windows if the builder accepts it; a right click or the gamepad pin adds it to the
 * pinned recipes. Players with the clean construction chip get a toggle that hides groups whose
 * next tier is unlocked, and the grid is rebuilt when it flips. The name of the last selected
 * object is kept between openings to restore gamepad selection.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

namespace SpaceCraft
{
    public class UiWindowConstruction : UiWindow
    {
        public UiButtonBool uiButtonToggleTiers;
        private List<GroupListGridDisplayer> _groupListDisplayers;
        /// <summary>
        /// Compared with group ids in CreateGrid; they match because each icon GameObject is named
        /// after its group id.
        /// </summary>
        private string _lastSelected = string.Empty;
        private bool hasCleanChip;

        private void Awake()
        {
            // The toggle starts on, so lower tiers are hidden by default once the chip is owned.
            uiButtonToggleTiers.SetState(true);
        }

        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.Construction;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            // Displayers are collected once and cached; they are looked up again only while the
            // list is empty.
            if (_groupListDisplayers == null || _groupListDisplayers.Count == 0)
            {
                _groupListDisplayers = new List<GroupListGridDisplayer>(GetComponentsInChildren<GroupListGridDisplayer>());
            }

            hasCleanChip = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerEquipment().GetHasCleanConstructionChip();
            uiButtonToggleTiers.gameObject.SetActive(hasCleanChip);

            var hideLowerTiers = false;
            if (hasCleanChip)
            {
                // Subscribed only with the chip; the unconditional removal in OnClose does nothing
                // when no handler was added.
                uiButtonToggleTiers.onChangeButtonBool += OnToggleLowerTiers;
                hideLowerTiers = uiButtonToggleTiers.GetStatus();
            }
            CreateGrid(hasCleanChip && hideLowerTiers);
            base.OnOpen();
        }

        public override void OnClose()
        {
            base.OnClose();
            uiButtonToggleTiers.onChangeButtonBool -= OnToggleLowerTiers;

            // Read before CleanUpGrid destroys the icons, since the selected object may be one of
            // them.
            if (EventSystem.current.currentSelectedGameObject != null)
            {
                _lastSelected = EventSystem.current.currentSelectedGameObject.name;
            }

            CleanUpGrid();
        }

        private void CleanUpGrid()
        {
             foreach(GroupListGridDisplayer groupListGridDisplayer in _groupListDisplayers)
            {
                GameObjects.DestroyAllChildren(groupListGridDisplayer.gameObject, false);
            }
        }

        private void CreateGrid(bool hideLowerTiers)
        {
            List<GroupConstructible> groups = GroupsHandler.GetGroupsConstructible();
            var switches = new GroupInfosDisplayerBlocksSwitches
            {
                showDescription = true,
                showRecipe = true,
                showUnits = true,
                showMultipliers = true
            };
            var everythingUnlocked = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetEverythingUnlocked();

            var isFirst = true;

            foreach (var gridDisplayer in _groupListDisplayers)
            {
                var grid = gridDisplayer.GetComponent<GridLayoutGroup>();
                // The title stays hidden unless the category has at least one group, even a locked
                // one, because SetTitle runs before the lock check.
                gridDisplayer.HideTitle();
                foreach (var group in groups)
                {
                    if (group.GetGroupCategory() == gridDisplayer.groupCategory)
                    {
                        gridDisplayer.SetTitle();
                        // A group is shown if it is unlocked, if the settings unlock everything,
                        // or if it is globally unlocked.
                        if (!group.GetUnlockingInfos().GetIsUnlocked() && !everythingUnlocked && !group.GetIsGloballyUnlocked())
                        {
                            continue;
                        }

                        // Example: with tier 1 and tier 2 both unlocked, tier 1 is skipped because
                        // its next tier is unlocked, and tier 2 shows unless a tier 3 is unlocked.
                        if (hideLowerTiers)
                        {
                            var nextTier = group.GetNextTierGroup();
                            if (nextTier != null && nextTier.GetUnlockingInfos().GetIsUnlocked())
                            {
                                continue;
                            }
                        }

                        // Named after the group id so that a later opening can match _lastSelected
                        // against it.
                        GameObject imageGameObject = new GameObject(group.id);
                        var image = imageGameObject.AddComponent<Image>();
                        image.sprite = group.GetImage();

                        var hover = imageGameObject.AddComponent<EventHoverShowGroup>();
                        hover.SetHoverGroupEvent(group, switches);

                        var hoverIncrease = imageGameObject.AddComponent<EventHoverIncrease>();
                        hoverIncrease.SetHoverGroupEvent();
                        
                        imageGameObject.AddComponent<EventFixScrollRect>();

                        var eventTriggerGamepad = imageGameObject.AddComponent<EventGamepadAction>();
                        eventTriggerGamepad.SetEventGamepadAction(OnImageClickedViaGamepad, group, null, callBackPin: OnImagePinnedViaGamepad);

                        EventsHelpers.AddTriggerEvent(imageGameObject, EventTriggerType.PointerClick,
                            OnImageClicked, group);
    
                        imageGameObject.transform.SetParent(grid.transform);
                        // Scale is reset after SetParent, which by default keeps the world scale
                        // instead.
                        image.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                        imageGameObject.SetActive(true);

                        // The first icon is selected; any later icon that matches the last
                        // selection is selected again and wins, so reopening returns the gamepad
                        // to where it left off.
                        if (isFirst ||
                            string.CompareOrdinal(_lastSelected, group.id) == 0)
                        {
                            Managers.GetManager<WindowsGamepadHandler>().SelectForController(imageGameObject, true, Managers.GetManager<CanvasPinedRecipes>().GetIsPinPossible());
                            isFirst = false;
                        }
                    }
                }
            }
        }

        private void OnImageClicked(EventTriggerCallbackData eventTriggerCallbackData)
        {
            var groupConstructible = (GroupConstructible)eventTriggerCallbackData.group;
            // Any other mouse button does nothing.
            if (eventTriggerCallbackData.pointerEventData.button == PointerEventData.InputButton.Left)
            {
                Construct(groupConstructible);
            }
            else if (eventTriggerCallbackData.pointerEventData.button == PointerEventData.InputButton.Right)
            {
                Managers.GetManager<CanvasPinedRecipes>().AddPinedRecipe(eventTriggerCallbackData.group);
            }
        }

        private void OnImageClickedViaGamepad(WorldObject worldObject, Group group, int itemIndex)
        {
            var groupConstructible = (GroupConstructible)group;
            Construct(groupConstructible);
        }

        private void OnImagePinnedViaGamepad(WorldObject worldObject, Group group, int referenceInt)
        {
            Managers.GetManager<CanvasPinedRecipes>().AddPinedRecipe(group);
        }

        private void Construct(GroupConstructible groupConstructible)
        {
            // The window closes only if the builder accepts the ghost; otherwise it stays open.
            if (Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBuilder()
                .SetNewGhost(groupConstructible))
            {
                CloseAll();
            }
        }

        public void OnToggleLowerTiers()
        {
            // Rebuilds the grid and forces layout at once so the grids resize in this frame
            // instead of waiting for the next layout pass.
            CleanUpGrid();
            CreateGrid(hasCleanChip && uiButtonToggleTiers.GetStatus());
            foreach (var group in _groupListDisplayers)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(group.GetComponent<RectTransform>());
            }
        }
    }
}
