/*
 * Lists species groups whose genetic traits can be extracted. It also turns trait-bearing items in
 * the right inventory into trait objects and plays a short animation for each one. OnOpen builds
 * the clickable list: the three configured species groups come first, then one entry per other
 * unlocked trait's source group. OnClickExtractTraits removes each extractable item and, on
 * success, queues its group and trait in two parallel lists. AnimationForOneGroup consumes those
 * lists one pair per second, and EndAnimation then restores the inventory view. Clicking a listed
 * group creates a trait object only when the current game settings allow free crafting.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;
using static SpaceCraft.DataConfig;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    public class UiWindowDNAExtractor : UiWindowContainer
    {
        public GroupList groupList;
        public GroupData groupDataSpecies1;
        public GroupData groupDataSpecies2;
        public GroupData groupDataSpecies3;

        public GameObject extractUiContainer;
        public GameObject animationContainer;
        public Image traitImage;

        /// <summary>
        /// Parallel queues filled by successful removals in OnClickExtractTraits. Index 0 of each
        /// list belongs together, and AnimationForOneGroup pops both heads at once, so the two
        /// lists must stay the same length.
        /// </summary>
        private List<Group> _groupsConverted = new List<Group>();
        private List<GeneticTraitData> _traitsConverted = new List<GeneticTraitData>();

        public override UiType GetUiIdentifier()
        {
            _uiIdentifier = UiType.DNAExtractor;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            groupList.ClearGrid();

            Group group1 = GroupsHandler.GetGroupViaId(groupDataSpecies1.id);
            Group group2 = GroupsHandler.GetGroupViaId(groupDataSpecies2.id);
            Group group3 = GroupsHandler.GetGroupViaId(groupDataSpecies3.id);

            GroupInfosDisplayerBlocksSwitches switches = new GroupInfosDisplayerBlocksSwitches
            {
                showGeneticTraitForGroup = true,
                showCategoryIcon = false
            };

            List<GeneticTraitData> unlockedTraits = GeneticTraitHandler.Instance.GetAllAvailableTraits();

            List<Group> ListGroupsOfAvailableTraits = new List<Group>();
            foreach (GeneticTraitData gtd in unlockedTraits)
            {
                GroupData gd = gtd.GetExtractedFromGroup();
                // Skips traits with no source group, and skips the three species groups because
                // they are inserted at the front afterwards. A group is still added once per
                // remaining trait extracted from it.
                if (gd == null 
                    || gd == groupDataSpecies1 
                    || gd == groupDataSpecies2 
                    || gd == groupDataSpecies3)
                {
                    continue;
                }
                ListGroupsOfAvailableTraits.Add(GroupsHandler.GetGroupViaId(gtd.GetExtractedFromGroup().id));
            }

            // Sorts the remaining groups by id in descending order, e.g. ids b, c, a become c, b,
            // a.
            ListGroupsOfAvailableTraits.Sort((x, y) => y.id.CompareTo(x.id));

            // Inserting at index 0 in the order 3, 2, 1 leaves the species groups as 1, 2, 3 at
            // the top of the list.
            ListGroupsOfAvailableTraits.Insert(0, group3);
            ListGroupsOfAvailableTraits.Insert(0, group2);
            ListGroupsOfAvailableTraits.Insert(0, group1);

            foreach (Group group in ListGroupsOfAvailableTraits)
            {
                GameObject groupGameObject = groupList.AddGroup(group, switches);
                // Mouse clicks and gamepad actions both end in GenerateGroup with the same group.
                EventsHelpers.AddTriggerEvent(groupGameObject, EventTriggerType.PointerClick, OnGroupClicked, group);
                groupGameObject.AddComponent<EventGamepadAction>().SetEventGamepadAction(OnGroupClickedViaGamepad, group, null, 0, null);
            }

            // The window opens with the extraction panel visible and the animation panel hidden.
            ShowAnimation(false);

            base.OnOpen();
        }

        public void OnClickExtractTraits()
        {
            ReadOnlyCollection<WorldObject> itemsInventory2 = _inventoryRight.GetInsideWorldObjects();

            // Fresh lists on every extraction, so a new extraction replaces whatever queue a
            // previous one left.
            _groupsConverted = new List<Group>();
            _traitsConverted = new List<GeneticTraitData>();

            // Walks from the end so that items removed during the loop do not shift the indices
            // still to be visited.
            for (int i = itemsInventory2.Count - 1; i > -1; i--)
            {
                WorldObject wo = itemsInventory2[i];
                GroupItem groupItem = wo.GetGroup() as GroupItem;
                if (groupItem != null)
                {
                    GeneticTraitData trait = GeneticTraitHandler.Instance.GetGeneticTraitExtractedFromGroup(groupItem);
                    if (trait != null)
                    {
                        // The lambda captures this iteration's item and trait. Only a successful
                        // removal queues the pair and creates the trait object in the same
                        // right-hand inventory.
                        InventoriesHandler.Instance.RemoveItemFromInventory(wo, _inventoryRight, true, (success) =>
                        {
                            if (success)
                            {
                                _groupsConverted.Add(wo.GetGroup());
                                _traitsConverted.Add(trait);
                                GeneticTraitHandler.Instance.CreateNewTraitWorldObject(trait, _inventoryRight);
                            }
                        });
                    }
                }
            }

            // The animation runs only if the removal callbacks have queued at least one pair by
            // the time the loop ends.
            if (_groupsConverted.Count > 0)
            {
                DisplayAnimation();
            }
        }

        private void DisplayAnimation()
        {
            ShowAnimation(true);
            AnimationForOneGroup();
        }

        private void AnimationForOneGroup()
        {
            // Shows the head pair and then drops it. With three queued pairs this runs at 0s, 1s
            // and 2s, and EndAnimation follows at 3s.
            GeneticTraitData trait = _traitsConverted[0];
            Group group = _groupsConverted[0];
            traitImage.sprite = Managers.GetManager<VisualsResourcesHandler>().GetGeneticTraitSprite(trait.GetGeneticTraitType());
            groupLoadingDisplayer.SetDisplayLoadingGroup(group, true, false);
            _traitsConverted.RemoveAt(0);
            _groupsConverted.RemoveAt(0);

            if (_groupsConverted.Count > 0)
            {
                // Invoke calls by method name after one second, so the method must keep this name.
                Invoke(nameof(AnimationForOneGroup), 1f);
            }
            else
            {
                Invoke(nameof(EndAnimation), 1f);
            }
        }

        private void EndAnimation()
        {
            ShowAnimation(false);
        }

        /// <summary>
        /// With show true, the inventory container is hidden by scaling its RectTransform to zero
        /// while its GameObject stays active, and the animation panel replaces the extraction
        /// panel. With false, scale 1 is restored and the child InventoryDisplayer, if there is
        /// one, refreshes its content.
        /// </summary>
        private void ShowAnimation(bool show)
        {
            if (show)
            {
                containerInventoryContainer.GetComponent<RectTransform>().localScale = new Vector3(0f, 0f, 0f);
            }
            else
            {
                containerInventoryContainer.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
                InventoryDisplayer containerInventory = containerInventoryContainer.GetComponentInChildren<InventoryDisplayer>();
                if (containerInventory != null)
                {
                    containerInventory.RefreshContent();
                }
            }
            animationContainer.SetActive(show);
            extractUiContainer.SetActive(!show);
        }

        private void OnGroupClicked(EventTriggerCallbackData eventTriggerCallbackData)
        {
            GenerateGroup(eventTriggerCallbackData.group);
        }

        private void OnGroupClickedViaGamepad(WorldObject worldObject, Group group, int itemIndex)
        {
            GenerateGroup(group);
        }

        /// <summary>
        /// Creates the group's extracted trait in the right inventory only when free crafting is on
        /// in the current game settings; otherwise a click does nothing.
        /// </summary>
        private void GenerateGroup(Group group)
        {
            JsonableGameState gameSettings = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings();
            if (gameSettings.GetFreeCraft())
            {
                GeneticTraitHandler.Instance.CreateNewTraitWorldObject(GeneticTraitHandler.Instance.GetGeneticTraitExtractedFromGroup(group), _inventoryRight);
            }
        }
    }
}
