/*
 * Keeps a bounded list of pinned recipes, each shown as an ingredient panel that marks which
 * ingredients the player's backpack holds. groupsAdded and informationDisplayers run in parallel
 * with matching indices and change together, with the oldest pin at index 0. Inventory changes
 * refresh the availability marks, and window events hide the panel while a window outside an
 * allowed set is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

namespace SpaceCraft
{
    public class CanvasPinedRecipes : MonoBehaviour
    {
        public GameObject grid;
        public GameObject informationDisplayerGameObject;

        /// <summary>
        /// Pinned groups in pin order, where index i matches informationDisplayers[i].
        /// </summary>
        private List<Group> groupsAdded = new List<Group>();
        private List<InformationDisplayer> informationDisplayers = new List<InformationDisplayer>();
        /// <summary>
        /// A value of zero disables pinning; it is set from outside through SetMaxPinedItems.
        /// </summary>
        private int maxItemsInList = 0;
        private Inventory playerInventory = null;

        // Start is called before the first frame update
        void Start()
        {
            // Clears whatever children the grid holds at load, so only pins created here are
            // listed.
            GameObjects.DestroyAllChildren(grid);
        }

        public void SetPlayerInventory(Inventory _inventory)
        {
            // Subscribed for the life of the object, so availability marks are recomputed on each
            // inventory change.
            _inventory.inventoryContentModified += OnInventoryModified;
            playerInventory = _inventory;

            Managers.GetManager<WindowsHandler>().onUiWindowEvent += OnUiWindowEvent;
        }

        public void SetMaxPinedItems(int _maxPinNumber)
        {
            maxItemsInList = _maxPinNumber;
            // Lowering the limit drops the oldest pins first; for example, a limit of 2 with 4
            // pins removes index 0 twice.
            while (groupsAdded.Count > maxItemsInList)
            {
                RemovePinnedRecipeAtIndex(0);
            }
        }

        public bool GetIsPinPossible()
        {
            return maxItemsInList > 0;
        }

        public void AddPinedRecipe(Group _group)
        {
            if (playerInventory == null)
            {
                // Binds lazily to the active player's backpack on first use, even when pinning is
                // disabled.
                SetPlayerInventory(Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory());
            }
                
            if (maxItemsInList == 0)
            {
                return;
            }
            // if already added, remove
            int _index = groupsAdded.IndexOf(_group);
            // Pinning a group that is already pinned unpins it instead.
            if (_index != -1)
            {
                RemovePinnedRecipeAtIndex(_index);
                return;
            }
                            
            // At the limit, the oldest pin is dropped: with a limit of 3 and 3 pins, 3 > 2 removes
            // index 0 before adding.
            if (groupsAdded.Count > maxItemsInList - 1)
            {
                RemovePinnedRecipeAtIndex(0);
            }
            List<Group> _ingredientsGroup = _group.GetRecipe().GetIngredientsGroupInRecipe();

            GameObject _newPin = Instantiate(informationDisplayerGameObject, grid.transform);
            InformationDisplayer _informationDisplayer = _newPin.GetComponent<InformationDisplayer>();
            _informationDisplayer.SetDisplay("", _group.GetImage(), DataConfig.UiInformationsType.PinnedRecipe);
            _informationDisplayer.SetGroupList(_ingredientsGroup, true);
            
            _newPin.GetComponentInChildren<GroupList>().SetGridCellSize(new Vector2(42,42), new Vector2(1,1));
            
            EventsHelpers.AddTriggerEvent(_newPin, EventTriggerType.PointerClick, OnPinClicked, _group);

            groupsAdded.Add(_group);
            informationDisplayers.Add(_informationDisplayer);
            // Refreshes every pin so the new one gets its availability marks; the arguments are
            // not used.
            OnInventoryModified(null, false);

        }

        private void RemovePinnedRecipeAtIndex(int _index)
        {
            Destroy(informationDisplayers[_index].gameObject);

            informationDisplayers.RemoveAt(_index);
            groupsAdded.RemoveAt(_index);
        }

        void OnInventoryModified(WorldObject _worldObjectModified, bool _added)
        {
            for (int i = 0; i < informationDisplayers.Count; i++)
            {
                Group _group = groupsAdded[i];
                InformationDisplayer _informationDisplayer = informationDisplayers[i];
                // Availability comes from the backpack, as one bool per ingredient group in recipe
                // order.
                List<bool> _list = playerInventory.ItemsContainsStatus(_group.GetRecipe().GetIngredientsGroupInRecipe());
                _informationDisplayer.SetGroupListGroupsAvailability(_list);
            }
        }

        protected void OnPinClicked(EventTriggerCallbackData eventTriggerCallbackData)
        {
            // Clicking a pin removes it.
            RemovePinnedRecipeAtIndex(groupsAdded.IndexOf(eventTriggerCallbackData.group));
        }

        void OnUiWindowEvent(bool _isOpen, UiWindow _uiWindow)
        {
            List<DataConfig.UiType> allowedWindows = new List<DataConfig.UiType>() { DataConfig.UiType.Equipment, DataConfig.UiType.Craft, DataConfig.UiType.Construction, DataConfig.UiType.Container };
            // The panel is hidden first. Opening an allowed window shows it again, opening any
            // other window leaves it hidden, and every close event shows it.
            gameObject.SetActive(false);
            if (_isOpen)
            {
                if (allowedWindows.Contains(_uiWindow.GetUiIdentifier()))
                {
                    gameObject.SetActive(true);
                }
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }
}
