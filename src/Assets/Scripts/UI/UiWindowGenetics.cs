/*
 * Drives a machine that analyzes the items in its right inventory, finds an unlocked recipe they
 * match and starts growing it. SetUsefullInfos must run first: it finds the machine's GrowthProxy
 * and LinkedGroupsProxy and starts UpdateAllUi, which rebuilds the display from their state every
 * _updateAllUiEvery seconds. Analyse picks a match, and WaitLoading holds back the result for
 * _analyzeTime while _analyzing pauses the periodic refresh. A match is stored as the machine's
 * linked group and the inventory is locked. CancelCraftProcess undoes both and resets growth, and
 * OnClose removes the inventory handler and stops the refresh.
 */
using SpaceCraft;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static SpaceCraft.DataConfig;
using TMPro;
using System.Linq;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class UiWindowGenetics : UiWindowContainer
    {
        /// <summary>
        /// Seconds between pressing analyze and seeing the result; _updateAllUiEvery is the
        /// interval between UpdateAllUi refreshes.
        /// </summary>
        [SerializeField] private float  _analyzeTime = 1f;
        [SerializeField] private float  _updateAllUiEvery = 1f;
        public GameObject               dnaLoading;
        public GameObject               sequencingAnimationContainer;
        public GameObject               buttonAnalyze;
        public GameObject               buttonCraft;
        public GameObject               buttonCancelCraft;
        public GameObject               resultNoMatch;
        public TextMeshProUGUI          textGrowth;
        public GroupData                groupLarvae;
        public GroupData                groupEgg;
        public GroupData                groupAmphibiansEgg;
        private CraftableIn             _craftableIdentifier;
        /// <summary>
        /// Result of the last analysis, or the first linked group when a craft is already running;
        /// null means no match.
        /// </summary>
        private Group                   _matchingGroup;
        private GrowthProxy             _growthProxy;
        private LinkedGroupsProxy       _lgProxy;
        /// <summary>
        /// True between Analyse and ShowAnalyzeResult; while it is set, the periodic refresh leaves
        /// the loading display alone.
        /// </summary>
        private bool                    _analyzing;
        /// <summary>
        /// Kept so that OnClose can stop this exact refresh coroutine.
        /// </summary>
        private IEnumerator             _updateUiCoroutine;
        private SelectableEnabler       _selectableEnabler;
        public override UiType GetUiIdentifier()
        {
            _uiIdentifier = UiType.Genetics;
            return _uiIdentifier;
        }

        public override void SetUsefullInfos(GameObject machine, CraftableIn craftableIdentifier)
        {
            _inventoryRight.inventoryContentModified += OnInventoryModified;

            _growthProxy = machine.GetComponentInParent<GrowthProxy>(machine);
            _lgProxy = machine.GetComponentInParent<LinkedGroupsProxy>(machine);

            _craftableIdentifier = craftableIdentifier;

            CleanStateDisplay();

            _selectableEnabler = GetComponentInParent<SelectableEnabler>();

            _updateUiCoroutine = UpdateAllUi(_updateAllUiEvery);
            StartCoroutine(_updateUiCoroutine);

            _analyzing = false;
        }

        private IEnumerator UpdateAllUi(float timeRepeat)
        {
            // One WaitForSeconds is reused for every tick, and the loop runs until OnClose stops
            // it.
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                SetDisplayDependingOnGrowth();
                yield return wait;
            }
        }

        private void SetDisplayDependingOnGrowth()
        {
            if (_analyzing) { return; }

            CleanStateDisplay();
            // At 100 growth or more the craft is reset to the idle analyze state. Otherwise a
            // linked group means a craft is in progress: its group is restored into _matchingGroup
            // and shown rotating.
            if (_growthProxy.GetGrowth() >= 100)
            {
                CancelCraftProcess();
            }
            else if (_lgProxy.GetLinkedGroups().Count > 0)
            {
                buttonCancelCraft.SetActive(true);
                ShowSequencingAnimation();
                _matchingGroup = _lgProxy.GetLinkedGroups()[0];
                SetLoadingGroup(true);
            }
            else
            {
                buttonAnalyze.SetActive(true);
            }

            // Empty at zero growth, otherwise a rounded percent, e.g. 42.6 shows 43%. The fill
            // level is growth divided by 100, so 50 gives 0.5.
            textGrowth.text = _growthProxy.GetGrowth() == 0 ? "" : Mathf.Round(_growthProxy.GetGrowth()) + "%";
            if (groupLoadingDisplayer.GetGroupDisplayer() != null)
            {
                groupLoadingDisplayer.GetGroupDisplayer().SetFillLevel(_growthProxy.GetGrowth() / 100);
            }
        }

        public void Analyse()
        {
            CleanStateDisplay();
            dnaLoading.SetActive(true);
            List<Group> groupsInInventory = new List<Group>();
            foreach (WorldObject itemInInventory in _inventoryRight.GetInsideWorldObjects())
            {
                groupsInInventory.Add(itemInInventory.GetGroup());
            }
            _matchingGroup = null;
            List<GroupItem> listMatchingGoupItem = new List<GroupItem>();
            // A candidate must be craftable in this machine, be unlocked, have exactly as many
            // ingredients as there are items, and have every ingredient group among the items. For
            // example, recipe A,B matches items B,A but not items A,C.
            foreach (GroupItem groupItem in GroupsHandler.GetGroupsItem())
            {
                if (!groupItem.CanBeCraftedIn(_craftableIdentifier) || !groupItem.GetUnlockingInfos().GetIsUnlocked())
                {
                    continue;
                }

                List<Group> groupsForCraft = groupItem.GetRecipe().GetIngredientsGroupInRecipe();

                if (groupsForCraft.Count != groupsInInventory.Count)
                {
                    continue;
                }

                var exceptElements = groupsForCraft.Except(groupsInInventory);
                if (!exceptElements.Any())
                {
                    listMatchingGoupItem.Add(groupItem);
                }
            }

            // A single candidate is taken directly. With several, one is drawn at random and
            // accepted according to its spawn chance.
            if (listMatchingGoupItem.Count == 1)
            {
                _matchingGroup = listMatchingGoupItem[0];
            }
            else if (listMatchingGoupItem.Count > 1)
            {
                // Select randomly until one is taken, but avoid the forever loop because of the 0% chance to spawn
                int iterationMax = 200;
                List<GroupItem> listMatchingGroupItemClone = new List<GroupItem>(listMatchingGoupItem);
                for (int i = 0; i < iterationMax; i++)
                {
                    if (listMatchingGroupItemClone.Count == 0)
                    {
                        listMatchingGroupItemClone = new List<GroupItem>(listMatchingGoupItem);
                    }
                    // The integer Random.Range excludes its maximum, so the index is always valid
                    // and the roll below runs from 0 to 99.
                    int randomRange = Random.Range(0, listMatchingGroupItemClone.Count);
                    GroupItem groupItem = listMatchingGroupItemClone[randomRange];
                    // A chance of 0 is accepted at once, and a chance of 30 accepts rolls 0 to 30,
                    // which is 31 in 100. A rejected candidate is dropped and the pool refills
                    // when empty. If all 200 tries fail, _matchingGroup stays null and no match is
                    // shown.
                    if (groupItem.GetChanceToSpawn() == 0 || groupItem.GetChanceToSpawn() >= Random.Range(0, 100))
                    {
                        _matchingGroup = groupItem;
                        break;
                    }

                    int indexToRemove = listMatchingGroupItemClone.IndexOf(groupItem);
                    listMatchingGroupItemClone.RemoveAt(indexToRemove);
                }
            }

            // The result is shown only after WaitLoading's delay.
            StartCoroutine(WaitLoading());
        }

        private IEnumerator WaitLoading()
        {
            _analyzing = true;
            yield return new WaitForSeconds(_analyzeTime);
            ShowAnalyzeResult();
        }

        private void ShowAnalyzeResult()
        {
            _analyzing = false;
            CleanStateDisplay();

            // On a match the machine is linked and the inventory locked. The cancel button becomes
            // visible on the next periodic refresh, which sees the linked group. With a gamepad
            // and enabled selectables the button is made interactable and selected; with
            // selectables disabled it is made non-interactable.
            if (_matchingGroup != null)
            {
                SetLoadingGroup(false);
                StartCraftProcess();
                if (GamepadConfig.Instance.GetIsUsingController() && _selectableEnabler.SelectablesEnabled)
                {
                    buttonCancelCraft.GetComponent<Selectable>().interactable = true;
                    GamepadConfig.Instance.SelectWhenActionIsNotPerformed(buttonCancelCraft.GetComponent<Selectable>());
                }
                else if(!_selectableEnabler.SelectablesEnabled)
                {
                    buttonCancelCraft.GetComponent<Selectable>().interactable = false;
                }
            }
            else
            {
                resultNoMatch.SetActive(true);
                if (GamepadConfig.Instance.GetIsUsingController() && _selectableEnabler.SelectablesEnabled)
                {
                    buttonAnalyze.GetComponent<Selectable>().interactable = true;
                    GamepadConfig.Instance.SelectWhenActionIsNotPerformed(buttonAnalyze.GetComponent<Selectable>());
                }
                else if (!_selectableEnabler.SelectablesEnabled)
                {
                    buttonAnalyze.GetComponent<Selectable>().interactable = false;
                }
            }
        }

        public void StartCraftProcess()
        {
            // The linked group is what later refreshes read to show the craft as running. Locking
            // stops the right inventory's content from being changed.
            _lgProxy.SetLinkedGroups(new List<Group>() { _matchingGroup });
            LockInventory();
        }

        public void CancelCraftProcess()
        {
            // Reverses StartCraftProcess: growth goes to zero, the linked group is removed and the
            // inventory is unlocked. Only the analyze button is then shown.
            _growthProxy.SetGrowth(0, false);
            _lgProxy.SetLinkedGroups(null);
            InventoriesHandler.Instance.LockInventoryContent(_inventoryRight, false, 0f);
            CleanStateDisplay();
            buttonAnalyze.SetActive(true);
            if (GamepadConfig.Instance.GetIsUsingController())
            {
                GamepadConfig.Instance.SelectWhenActionIsNotPerformed(buttonAnalyze.GetComponent<Selectable>());
            }
        }

        private void ShowSequencingAnimation()
        {
            sequencingAnimationContainer.SetActive(true);
        }

        private void LockInventory()
        {
            InventoriesHandler.Instance.LockInventoryContent(_inventoryRight, true, 0f);
        }

        private void CleanStateDisplay()
        {
            buttonAnalyze.SetActive(false);
            buttonCraft.SetActive(false);
            buttonCancelCraft.SetActive(false);
            dnaLoading.SetActive(false);
            resultNoMatch.SetActive(false);
            groupLoadingDisplayer.gameObject.SetActive(false);
            sequencingAnimationContainer.SetActive(false);
        }

        private void SetLoadingGroup(bool rotate)
        {
            // T1 genetics and oven machines show the matched group itself. The incubator casts it
            // to GroupItem and shows the egg, amphibian egg or larvae group according to its item
            // subcategory. Any other machine shows nothing here.
            if (_craftableIdentifier == CraftableIn.CraftGeneticT1 || _craftableIdentifier == CraftableIn.CraftOvenT1)
            {
                groupLoadingDisplayer.SetDisplayLoadingGroup(_matchingGroup, rotate, false);
            }
            else if (_craftableIdentifier == CraftableIn.CraftIncubatorT1)
            {
                GroupItem groupDisplay = (GroupItem)_matchingGroup;
                if (groupDisplay.GetItemSubCategory() == ItemSubCategory.EggFish)
                {
                    groupLoadingDisplayer.SetDisplayLoadingGroup(GroupsHandler.GetGroupViaId(groupEgg.id), rotate, true);
                }
                else if (groupDisplay.GetItemSubCategory() == ItemSubCategory.EggAmphibian)
                {
                    groupLoadingDisplayer.SetDisplayLoadingGroup(GroupsHandler.GetGroupViaId(groupAmphibiansEgg.id), rotate, true);
                }
                else
                {
                    groupLoadingDisplayer.SetDisplayLoadingGroup(GroupsHandler.GetGroupViaId(groupLarvae.id), rotate, true);
                }
            }
        }

        private void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            if (buttonCancelCraft.activeSelf)
            {
                buttonAnalyze.SetActive(true);
                if (GamepadConfig.Instance.GetIsUsingController() && _selectableEnabler.SelectablesEnabled)
                {
                    buttonAnalyze.GetComponent<Selectable>().interactable = true;
                    GamepadConfig.Instance.SelectWhenActionIsNotPerformed(buttonAnalyze.GetComponent<Selectable>());
                }
                else if (!_selectableEnabler.SelectablesEnabled)
                {
                    buttonAnalyze.GetComponent<Selectable>().interactable = false;
                }
            }
            // Any content change clears the state display, and UpdateAllUi rebuilds it on its next
            // tick from growth and linked groups.
            CleanStateDisplay();
        }

        public override void OnClose()
        {
            // Undoes the subscription made in SetUsefullInfos and stops the refresh coroutine
            // started there.
            _inventoryRight.inventoryContentModified -= OnInventoryModified;
            StopCoroutine(_updateUiCoroutine);
            _updateUiCoroutine = null;
            base.OnClose();
        }
    }
}
