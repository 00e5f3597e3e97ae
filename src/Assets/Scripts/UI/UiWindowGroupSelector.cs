/*
 * Lets the player pick one group for a world object whose linked groups go through a
 * LinkedGroupsProxy, in auto crafter or ore extractor mode, and writes the choice back to that
 * proxy. SetGroupSelectorWorldObject stores the proxy that OnOpenAutoCrafter, OnGroupSelected and
 * OnClose use. It shows the proxy's first linked group and subscribes to later changes, and
 * OnClose unsubscribes and clears it. After OnOpen resets the selector, OnOpenAutoCrafter or
 * OnOpenOreExtractor fills it, each starting with a null "no group" entry. In auto crafter mode a
 * coroutine refreshes the in-range list every 1.5 seconds, and Update mirrors the crafter's loader
 * status into a fill image.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace SpaceCraft
{
    public class UiWindowGroupSelector : UiWindowContainer
    {
        public GroupSelector groupSelector;
        public GameObject textAutoCrafterContainer;
        public GameObject textOreExtractorContainer;
        public GroupList groupListOreExtractor;
        public GroupData groupDataCookingStation; // Cooking station can't be used before researched in a button "advanced cooking".
        public GroupData groupDataFoodT2; // Cooking station can't be used before researched in a button "advanced cooking".
        public UnityEngine.UI.Image loadingAutoCrafterImage;

        /// <summary>
        /// Set by SetGroupSelectorWorldObject and cleared to null in OnClose; the selection handler
        /// writes the player's choice into it.
        /// </summary>
        private LinkedGroupsProxy _worldObjectProxy;
        /// <summary>
        /// Set only in auto crafter mode; OnOpenOreExtractor sets it to null, which makes
        /// UpdateListInRange and UpdateAutoCrafterLoading return early.
        /// </summary>
        private MachineAutoCrafter _autoCrafter;
        private WindowsGamepadHandler _windowGamepadHandler;

        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.GroupSelector;
            return _uiIdentifier;
        }

        void Start()
        {
            _windowGamepadHandler = Managers.GetManager<WindowsGamepadHandler>();
            
            groupSelector.groupSelectedEvent += OnGroupSelected;
            loadingAutoCrafterImage.gameObject.SetActive(false);
            // The coroutine keeps running while this object is active but does nothing while
            // _autoCrafter is null.
            StartCoroutine(UpdateListInRangeCoroutine(1.5f));
        }

        void Update()
        {
            // Re-evaluated every frame, so the container's gamepad buttons come back as soon as
            // the group list closes.
            _windowGamepadHandler.SetContainerButtonsEnabled(!groupSelector.GetIsOpen());
            UpdateAutoCrafterLoading();
        }

        public void SetGroupSelectorWorldObject(LinkedGroupsProxy worldObjectProxy)
        {
            _worldObjectProxy = worldObjectProxy;
            
            // Shows the current state at once; the subscription below then keeps the display in
            // step with later changes to the linked groups.
            UpdateGroupSelectorDisplay(_worldObjectProxy.GetLinkedGroups());
            _worldObjectProxy.OnLinkedGroupsUpdate += UpdateGroupSelectorDisplay;
        }

        private void UpdateGroupSelectorDisplay(ReadOnlyCollection<Group> groups)
        {
            // Only the first linked group is shown; a null collection, an empty one, or one whose
            // first entry is null selects nothing and hides the loading image.
            if (groups != null && groups.Count > 0 && groups[0] != null)
            {
                groupSelector.SetCurrentGroupSelected(groups[0]);
                loadingAutoCrafterImage.gameObject.SetActive(true);
            }
            else
            {
                groupSelector.SetCurrentGroupSelected(null);
                loadingAutoCrafterImage.gameObject.SetActive(false);
            }
        }

        public override void OnOpen()
        {
            groupSelector.ResetGroups();
            ResetTextContainers();
            // The selector is emptied and both hint texts hidden before the base open, so the open
            // method for the mode can fill it from scratch.
            base.OnOpen();
        }

        public override void OnClose()
        {
            // Unsubscribing before the field is cleared stops proxy updates from reaching this
            // window after it closes.
            _worldObjectProxy.OnLinkedGroupsUpdate -= UpdateGroupSelectorDisplay;

            _worldObjectProxy = null;

            if (groupSelector.GetIsOpen())
            {
                groupSelector.CloseList();
            }
            
            base.OnClose();
        }

        #region AutoCrafterWorkstation
        
        public void OnOpenAutoCrafter()
        {
            // The crafter is taken from the same game object as the proxy, so the proxy must
            // already be set.
            _autoCrafter = _worldObjectProxy.gameObject.GetComponent<MachineAutoCrafter>();
            
            textAutoCrafterContainer.SetActive(true);
            List<GroupItem> groupItems = GroupsHandler.GetGroupsItem();
            bool unlockAll = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetEverythingUnlocked();
            LogisticManager logisticManager = Managers.GetManager<LogisticManager>();

            // The null entry is the "no group" choice; selecting it clears the proxy's linked
            // groups.
            groupSelector.AddGroup(null);
            foreach (GroupItem g in groupItems)
            {
                // A group is offered only if it passes every nested check: unlocked, not hidden in
                // crafters, has ingredients and is not equipment, craftable in a listed station,
                // and meets the oven and drone exceptions. unlockAll overrides all of these except
                // the ingredient, equipment and station checks. Example: an unlocked drone recipe
                // with ingredients is added only when global logistics is enabled or unlockAll is
                // true.
                if (g.GetUnlockingInfos().GetIsUnlocked() || unlockAll || g.GetIsGloballyUnlocked())
                {
                    if(!g.GetHideInCrafter() || unlockAll)
                    {
                        if (g.GetRecipe().GetIngredientsGroupInRecipe().Count > 0 && g.GetItemCategory() != DataConfig.ItemCategory.Equipment) // Can only craft if the group has some recipe (exclude base mining elements) and is not equipment
                        {
                            // Groups craftable only in stations not listed here are left out of
                            // the auto crafter list.
                            if (g.CanBeCraftedIn(DataConfig.CraftableIn.CraftStationT1) ||
                                g.CanBeCraftedIn(DataConfig.CraftableIn.CraftStationT2) ||
                                g.CanBeCraftedIn(DataConfig.CraftableIn.CraftStationT3) ||
                                g.CanBeCraftedIn(DataConfig.CraftableIn.CraftDroneT1) ||
                                g.CanBeCraftedIn(DataConfig.CraftableIn.CraftOvenT1) ||
                                g.CanBeCraftedIn(DataConfig.CraftableIn.CraftBioLab))
                            {
                                // Exception for oven food t1 & cooking station : oven food t1 should only be available when cooking station is available, but can be crafted by auto crafter. Same for food t2 and t3, that need the oven to be accessible
                                if(!g.CanBeCraftedIn(DataConfig.CraftableIn.CraftOvenT1) || g == GroupsHandler.GetGroupViaId(groupDataFoodT2.id) || unlockAll || UnlockedGroupsHandler.Instance.IsGloballyUnlocked(GroupsHandler.GetGroupViaId(groupDataCookingStation.id)))
                                {
                                    if (!g.CanBeCraftedIn(DataConfig.CraftableIn.CraftDroneT1) || unlockAll || logisticManager.GetGlobalLogisticsEnabled()) // Exception for drone recipe : unlocked only after logistics is unlocked. Players unlocking logistics start with a logistic drone - no need to unlock drone cokmponents
                                    {
                                        groupSelector.AddGroup(g);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Fills the in-range list straight away instead of waiting up to 1.5 seconds for the
            // next coroutine tick.
            UpdateListInRange();
        }
        
        /// <summary>
        /// The loop has no exit of its own; Unity stops it when this object is deactivated or
        /// destroyed.
        /// </summary>
        private IEnumerator UpdateListInRangeCoroutine(float timeRepeat)
        {
            while (true)
            {
                UpdateListInRange();
                yield return new WaitForSeconds(timeRepeat);
            }
        }
        
        public void UpdateListInRange()
        {
            if (_autoCrafter == null)
                return;

            // The grid is cleared and rebuilt in full on each call from the crafter's current list
            // of groups in range.
            groupListOreExtractor.ClearGrid();
            groupListOreExtractor.AddGroups(_autoCrafter.GetGroupsInRangeForListing());
        }
        
        private void UpdateAutoCrafterLoading()
        {
            if (_autoCrafter == null)
                return;
            // Unity clamps fillAmount to 0–1, so the loader status is drawn as that fraction of
            // the image.
            loadingAutoCrafterImage.fillAmount = _autoCrafter.GetLoaderStatus();
        }
        
        #endregion

        #region OreExtractor
        
        public void OnOpenOreExtractor(List<GroupData> groupsData)
        {
            // Clearing the crafter turns off the in-range refresh and the loading fill for this
            // mode.
            _autoCrafter = null;
            
            textOreExtractorContainer.SetActive(true);
            
            groupSelector.AddGroup(null);
            foreach (GroupData g in groupsData)
            {
                // Each GroupData is resolved to its runtime Group by id and added in list order
                // after the null entry.
                groupSelector.AddGroup(GroupsHandler.GetGroupViaId(g.id));
            }
        }
        
        #endregion

        /// <summary>
        /// A null selection stores an empty list, not a list holding null, so the proxy ends up
        /// with no linked groups.
        /// </summary>
        private void OnGroupSelected(Group group)
        {
            if (group != null)
            {
                _worldObjectProxy.SetLinkedGroups(new List<Group> {group});
            }
            else
            {
                _worldObjectProxy.SetLinkedGroups(new List<Group> {});
            }
            // The loading image shows only while a group is linked, the same rule
            // UpdateGroupSelectorDisplay applies.
            loadingAutoCrafterImage.gameObject.SetActive(group != null);
        }
        
        private void ResetTextContainers()
        {
            textAutoCrafterContainer.SetActive(false);
            textOreExtractorContainer.SetActive(false);
        }
    }
}
