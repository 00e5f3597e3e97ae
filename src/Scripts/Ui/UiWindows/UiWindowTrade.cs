/*
 * Runs the trade platform's catalog and the token bookkeeping behind it. OnOpen refreshes the
 * token counts and the list of valuable items. SetTradePlatform picks one of two modes: with the
 * rocket on site it builds the catalog and binds the gamepad launch action; otherwise it shows a
 * per-second countdown and pushes a gamepad back action. OnClose undoes whichever mode was set,
 * using the launch hint's active state to tell them apart. Catalog rows edit per-group counts that
 * are loaded from and written back to the platform's linked groups, and every change refreshes the
 * cost and the launch button.
 */
using Michsky.MUIP;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft
{
    /// <summary>
    /// This window manage the purchase of items. Tokens are used for it.
    /// The player choose group from the catalog, and items matching the groups will be sent
    /// on site to be picked.
    /// </summary>
    public class UiWindowTrade : UiWindow
    {
        #region fields
        public GameObject uiRocketOnSite;
        public GameObject uiRocketOffSite;

        public Button buttonLaunch;
        public GameObject uiGroupLineGameObject;
        public TextMeshProUGUI currentTokens;
        public TextMeshProUGUI costTokens;
        public TextMeshProUGUI inventoryValue;
        public TextMeshProUGUI lifeTimeValue;
        public TextMeshProUGUI textReturnIn;

        public TextMeshProUGUI currentTokensOffline;
        
        public GroupList groupListForValuables;

        public GameObject gamepadLaunchButton;
        public InputActionReference inputLaunch;
        public GameObject planetsButtons;

        /// <summary>
        /// Which category the catalog shows: tier1 at start, switched by the two planet buttons.
        /// </summary>
        private DataConfig.TradeCategory _tradeCategoryFilter = DataConfig.TradeCategory.tier1;

        /// <summary>
        /// False until the first CreateGrid, which then resets the scroll position once for mouse
        /// users and on every rebuild with a controller.
        /// </summary>
        private bool _hasBeenInited;
        private MachineTradePlatform _machineTradePlatform;
        /// <summary>
        /// Queued count per group, rebuilt from the platform in CreateGrid; it is the source for
        /// the item count and the cost.
        /// </summary>
        private Dictionary<Group, int> _groupsWithNumber;

        #endregion
        public override DataConfig.UiType GetUiIdentifier() { _uiIdentifier = DataConfig.UiType.Trade; return _uiIdentifier; }

        public override void OnOpen()
        {
            UpdateCurrentTokens();
            ShowValuableItems();

            base.OnOpen();
        }

        public override void OnClose()
        {
            base.OnClose();

            // The launch hint is only active in on-site mode, so it tells which setup to undo: the
            // input binding, or the pushed gamepad state.
            if (gamepadLaunchButton.activeSelf)
            {
                inputLaunch.action.performed -= OnPressSendTradeRocket;
                gamepadLaunchButton.SetActive(false);
                return;
            }

            GamepadConfig.Instance.PopCurrentStartOnInputChange();
        }

        /// <summary>
        /// Set the trade platform and show the catalog if a rocket is available.
        /// Otherwise display the time before it comes back.
        /// </summary>
        public void SetTradePlatform (MachineTradePlatform machineTradePlatform)
        {
            _machineTradePlatform = machineTradePlatform;

            // Cancels a countdown left from an earlier call.
            StopAllCoroutines();

            bool hasRocketOnSite = _machineTradePlatform.IsRocketOnSite();
            uiRocketOnSite.SetActive(hasRocketOnSite);
            uiRocketOffSite.SetActive(!hasRocketOnSite);

            if (hasRocketOnSite)
            {
                CreateGrid();

                inputLaunch.action.performed += OnPressSendTradeRocket;
                gamepadLaunchButton.SetActive(true);
                return;

            }

            // The countdown updates each second until the next StopAllCoroutines.
            StartCoroutine(DisplayTimeBeforeComingBack(1f));
            GamepadConfig.Instance.AddCurrentStartOnInputChange(
                start: null,
                backAction: Managers.GetManager<WindowsGamepadHandler>().CloseCurrentWindow
                );
        }

        #region grid ggeneration

        /// <summary>
        /// Create and display trade grid for each groups
        /// </summary>
        private void CreateGrid()
        {
            // get all the groups
            List<Group> groupList = GroupsHandler.GetAllGroups(false);

            // manage the slider panel interaction
            GroupInfosDisplayerBlocksSwitches groupInfosDisplayer = new GroupInfosDisplayerBlocksSwitches(){
                showDescription = true,
                showUnits = true,
                showMultipliers = true,
            };

            // The first GridLayoutGroup under the window is used as the row container, and its old
            // rows are removed first.
            GridLayoutGroup uiGroupContainer = GetComponentInChildren<GridLayoutGroup>();
            GameObjects.DestroyAllChildren(uiGroupContainer.gameObject, true);
            
            // group the amount of items we buy per groups and get these data
            ReadOnlyCollection<Group> linkedGroups = _machineTradePlatform.GetMachineTradeLinkedGroups();
            // Linked groups hold one entry per item bought, e.g. A, A, B becomes {A: 2, B: 1}; a
            // null list gives no counts.
            _groupsWithNumber = new Dictionary<Group, int>();
            if (linkedGroups != null)
            {
                foreach (Group linkGroup in linkedGroups)
                {
                    if (_groupsWithNumber.ContainsKey(linkGroup))
                    {
                        _groupsWithNumber[linkGroup]++;
                    }
                    else
                    {
                        _groupsWithNumber[linkGroup] = 1;
                    }
                }
            }

            // order the groups by values
            groupList = groupList.OrderBy(o => o.GetTradeValue()).ToList();
            
            bool hasInterplanetaryTradedEntries=false;
            
            foreach (Group group in groupList)
            {
                // Hidden groups never appear in the catalog; ShowValuableItems lists them instead.
                if (group.GetTradeCategory() == DataConfig.TradeCategory.hidden)
                {
                    continue;
                }

                if (group.GetTradeCategory() == DataConfig.TradeCategory.interplanetary)
                {
                    GroupData groupData = group.GetGroupData();
                    // An interplanetary group is skipped when it names no planets or already
                    // includes the current planet.
                    if (groupData.availableOnlyInPlanets is null
                        || groupData.availableOnlyInPlanets.Count == 0
                        || groupData.availableOnlyInPlanets.Contains(Managers.GetManager<PlanetLoader>().GetPlanetData()))
                    {
                        continue;
                    }

                    // Otherwise, at least one listed planet must be available on the network.
                    bool atLeastOnePlanetFromTheListIsAvailable = false;
                    foreach (PlanetData planetData in groupData.availableOnlyInPlanets)
                    {
                        if (PlanetNetworkLoader.Instance.IsPlanetAvailable(planetData.id))
                        {
                            atLeastOnePlanetFromTheListIsAvailable = true;
                            break;
                        }
                    }

                    if (!atLeastOnePlanetFromTheListIsAvailable)
                    {
                        continue;
                    }

                    // Set before the category filter, so the planet buttons appear even while
                    // tier1 is shown.
                    hasInterplanetaryTradedEntries = true;

                }
                
                // && binds tighter than ||: the group is skipped when its category differs from
                // the filter, or when it is an item whose unlock target is already globally
                // unlocked.
                if (_tradeCategoryFilter != group.GetTradeCategory()
                    || group is GroupItem groupItem && groupItem.GetUnlocksGroup() != null && groupItem.GetUnlocksGroup().GetIsGloballyUnlocked())
                {
                    continue;
                }

                GameObject uiLineGroupGameObject = Instantiate(uiGroupLineGameObject);
                UiGroupLine uiLineGroup = uiLineGroupGameObject.GetComponent<UiGroupLine>();
                // Uses the count already queued, or 0 if none; the label is the unit trade value.
                int number = _groupsWithNumber.ContainsKey(group) ? _groupsWithNumber[group] : 0;
                uiLineGroup.SetValues(group, number, group.GetTradeValue().ToString());
                uiLineGroup.SetButtons(OnClickButtons);

                

                // The whole line and each of its selectables show the group's details on hover, at
                // offsets (200, 50) and (-500, 20) respectively.
                uiLineGroupGameObject.AddComponent<EventHoverShowGroup>().SetHoverGroupEvent(
                    group,
                    groupInfosDisplayer, 
                    new Vector2(200, 50)
                );

                // small line submitting event on scrollrect
                uiLineGroupGameObject.AddComponent<EventFixScrollRect>();

                Selectable[] elementSelectables = uiLineGroupGameObject.GetComponentsInChildren<Selectable>();
                foreach (Selectable elementSelectable in elementSelectables)
                {
                    elementSelectable.gameObject.AddComponent<EventHoverShowGroup>().SetHoverGroupEvent(group, groupInfosDisplayer, new Vector2(-500, 20));
                }

                // Parented after setup; the scale is then reset because SetParent keeps world
                // scale by default.
                uiLineGroupGameObject.transform.SetParent(uiGroupContainer.transform);

                RectTransform groupLineRect = uiLineGroupGameObject.GetComponent<RectTransform>();
                groupLineRect.localScale = Vector3.one;

                uiLineGroupGameObject.SetActive(true);

                // select first button to make it work well with controllers
                Managers.GetManager<WindowsGamepadHandler>().SelectForController(uiLineGroupGameObject.GetComponentInChildren<Selectable>().gameObject);

            }
            
            // show planets selector buttons in case there is trade items from a different planet
            planetsButtons.SetActive(hasInterplanetaryTradedEntries);
            
            if (hasInterplanetaryTradedEntries)
            {
                // hey designer: make sure the index of the child is proper to the planet order in planets list !
                // i have no better way to do this :s
                planetsButtons.transform.GetChild(0).localScale = _tradeCategoryFilter == DataConfig.TradeCategory.tier1 ? new Vector3(1.025f, 1.025f, 1.025f) : new Vector3(1f,1f,1f);
                planetsButtons.transform.GetChild(1).localScale = _tradeCategoryFilter == DataConfig.TradeCategory.interplanetary ? new Vector3(1.025f, 1.025f, 1.025f) : new Vector3(1f,1f,1f);
                
            }
            
            // Scroll is reset on the first build and on every build with a controller; mouse users
            // keep their place on later rebuilds.
            if (!_hasBeenInited || GamepadConfig.Instance.GetIsUsingController())
            {
                // the smaller the value, the less it will make a complete down
                GetComponentInChildren<ScrollRect>().normalizedPosition = new Vector2(500, 500);
                _hasBeenInited = true;
            }
            GetComponentInChildren<ScrollRectAutoScroll>().Refresh();
            UpdateTokenUi();
        }



        /// <summary>
        /// Row button callback. It works inside the platform inventory callback because the cap
        /// depends on the inventory size.
        /// </summary>
        private void OnClickButtons(UiGroupLine uiGroupLine, Group group, int changeOfValue)
        {

            _machineTradePlatform.GetMachineTradeInventory((inventory) =>
            {

                // check if we attempt to add more than possible (we already have too much item buyed wait before buying more)
                if (changeOfValue >= 1 && GetNumberOfItemsToBuy() >= inventory.GetSize())
                {
                    return;
                }
                
            
                // Counts never drop below 0, and a group with no entry only accepts +1.
                if (_groupsWithNumber.ContainsKey(group))
                {
                    if (_groupsWithNumber[group] + changeOfValue >= 0)
                    {
                        _groupsWithNumber[group] = _groupsWithNumber[group] + changeOfValue;
                    }
                }
                else
                {
                    if (changeOfValue == 1)
                    {
                        _groupsWithNumber[group] = 1;
                    }
                    else
                    {
                        return;
                    }
                }

                // transforming into listing of groups for trade platform usage
                List<Group> newListToRegister = new List<Group>();
                foreach(KeyValuePair<Group, int> keyvaluePair in _groupsWithNumber)
                {
                    for (int i = 0; i < keyvaluePair.Value; i++)
                    {
                        newListToRegister.Add(keyvaluePair.Key);
                    }
                }

                _machineTradePlatform.SetMachineTradeLinkedGroups(newListToRegister);

                // The entry exists at this point, since the absent case either added it or
                // returned.
                uiGroupLine.UpdateQuantity(_groupsWithNumber[group]);
                UpdateTokenUi();


            });
        }


        // we should retrieve this data from the machine trade linked groups but its more easier to do in tha amin ofr space manipulation
        private int GetNumberOfItemsToBuy()
        {
            // Total items queued across all groups.
            int numberOfItems = 0;
            foreach (KeyValuePair<Group, int> keyvaluePair in _groupsWithNumber)
            {
                numberOfItems += + keyvaluePair.Value;
            }

            return numberOfItems;
        }

        // calculate the cost of all items to buy
        private int GetCostOfItemsToBuy()
        {
            // Sum of trade value times count, e.g. A worth 5 queued twice plus B worth 3 queued
            // once costs 13.
            int cost = 0;
            foreach (KeyValuePair<Group, int> keyvaluePair in _groupsWithNumber)
            {
                cost += keyvaluePair.Key.GetTradeValue() * keyvaluePair.Value;
            }

            return cost;
        }

        private void UpdateTokenUi()
        {
       
            _machineTradePlatform.GetMachineTradeInventory( (inventory) =>
            {
                UpdateCurrentTokens();

                int _costTmp = GetCostOfItemsToBuy();
                costTokens.text = _costTmp.ToString();
                // A cost above the current tokens shows red and disables launch; a cost equal to
                // the tokens is allowed.
                if (_costTmp > TokensHandler.Instance.GetTokensNumber())
                {
                    costTokens.color = Color.red;
                }
                else
                {
                    costTokens.color = Color.white;
                }

                UpdateButtonStatus(_costTmp <= TokensHandler.Instance.GetTokensNumber());

                // calculate the value of items in inventory
                int _inventoryValueTmp = 0;

                // Value of the objects already inside the platform inventory: the sum of each
                // object's group trade value.
                foreach (WorldObject worldObject in inventory.GetInsideWorldObjects())
                {
                    _inventoryValueTmp += worldObject.GetGroup().GetTradeValue();
                }
                inventoryValue.text = _inventoryValueTmp.ToString();

                lifeTimeValue.text = TokensHandler.Instance.GetAllTimeTokensNumber().ToString();
            });
        }

        /// <summary>
        /// Displayed items that are worth tokens in game
        /// </summary>  
        private void ShowValuableItems()
        {
            List <Group> allGroupList = GroupsHandler.GetAllGroups(true);
            groupListForValuables.ClearGrid();

            foreach (Group group in allGroupList)
            {
                // Only unlocked hidden-category groups worth more than 0 tokens; these never
                // appear in the catalog.
                if (group.GetUnlockingInfos().GetIsUnlocked() && group.GetTradeValue() > 0 && group.GetTradeCategory() == DataConfig.TradeCategory.hidden)
                {
                    groupListForValuables.AddGroup(group);
                }
            }
        }

        #endregion


        /// <summary>
        /// Update the current number of tokens. When token manager finished processing, it will update here too.
        /// </summary>  
        private void UpdateCurrentTokens()
        {
            currentTokens.text = TokensHandler.Instance.GetTokensNumber().ToString();
            // The on-site and off-site panels both show the same current token count.
            currentTokensOffline.text = TokensHandler.Instance.GetTokensNumber().ToString();
        }

        // allow or not the player to buy items, color indicate it accordingly to the fact the player has money
        private void UpdateButtonStatus(bool canClick)
        {
            buttonLaunch.interactable = canClick;
            buttonLaunch.GetComponentInChildren<TextMeshProUGUI>().color = canClick ? Color.white : Color.grey;
        }

        private IEnumerator DisplayTimeBeforeComingBack(float timeRepeat)
        {
            var wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                // Seconds until the rocket returns, rounded, e.g. 12.6 shows "13 sec".
                textReturnIn.text = Mathf.Round(_machineTradePlatform.RocketReturnsIn()) + " sec";
                yield return wait;
            }
        }

        public void OnClickSendTradeRocket()
        {
            // Sends with the linked groups already stored on the platform by OnClickButtons, then
            // closes the windows.
            _machineTradePlatform.SendTradeRocket();
            CloseAll();
        }

        /// <summary>
        /// Gamepad path to the same send, bound only in on-site mode.
        /// </summary>
        private void OnPressSendTradeRocket(InputAction.CallbackContext context)
        {
            OnClickSendTradeRocket();
        }



        /// <summary>
        /// Filter buttons rebuild the catalog for the chosen category; counts are reloaded from the
        /// platform, so nothing already queued is lost.
        /// </summary>
        public void OnClickBaseTrading()
        {
            _tradeCategoryFilter = DataConfig.TradeCategory.tier1;
            CreateGrid();
        }

        public void OnClickInterplanetaryTrading()
        {
            _tradeCategoryFilter = DataConfig.TradeCategory.interplanetary;
            CreateGrid();
        }
    }

}
