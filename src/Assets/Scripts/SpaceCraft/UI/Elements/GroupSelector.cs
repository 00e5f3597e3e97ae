/*
 * Drives a pop-up list of groups that the player picks from, by mouse or gamepad. AddGroup and
 * PopulateWithItems fill the list, skipping duplicates. Both click paths end in SetSelectedGroup,
 * which updates the preview displayer, raises groupSelectedEvent and usually closes the list.
 * OnOpenList and CloseList are a pair: the first disables the parent's selectables and pushes a
 * gamepad start entry, the second restores them and pops it. While the component runs, Update
 * slides the list vertically to keep it on screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class GroupSelector : MonoBehaviour
    {
        public GroupList groupList;
        public GameObject listContainer;
        public GroupDisplayer groupDisplayer;
        public Action<Group> groupSelectedEvent;


        /// <summary>
        /// Groups already in the grid, used to reject duplicates. ResetGroups clears it together
        /// with the grid, and GetAddedGroups hands out this same list.
        /// </summary>
        private List<Group> _addedGroups = new List<Group>();
        private Group _currentSelectedGroup;
        private PlayerMainController _playerMainController;
        private RectTransform _listRectTransform;

        void Start()
        {
            _listRectTransform = listContainer.GetComponent<RectTransform>();

            listContainer.SetActive(false);
            groupDisplayer.gameObject.AddComponent<EventHoverIncrease>().SetHoverGroupEvent();

            // The player controller is filled in only once the local player starts.
            // SetSelectedGroup reads it to check the accessibility key.
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                _playerMainController = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            });
        }

        public void ResetGroups()
        {
            _addedGroups.Clear();
            groupList.ClearGrid();
        }

        public void AddGroup(Group group, GroupInfosDisplayerBlocksSwitches infosGroupDisplayer = null)
        {
            // Adding a group that is already listed does nothing, so the list never holds two
            // entries for one group.
            if (_addedGroups.Contains(group))
                return;

            // Without switches, each entry shows description and recipe but not ingredient
            // availability.
            if (infosGroupDisplayer == null)
            {
                infosGroupDisplayer = new GroupInfosDisplayerBlocksSwitches()
                {
                    showDescription = true,
                    showRecipe = true,
                    showIngredientsAvailibility = false

                };
            }

            GameObject newGroup = groupList.AddGroup(group, infosGroupDisplayer, false);
            newGroup.AddComponent<EventHoverIncrease>().SetHoverGroupEvent();
            // Mouse clicks and the gamepad action both lead to SetSelectedGroup, so the two input
            // paths behave the same.
            EventsHelpers.AddTriggerEvent(newGroup, EventTriggerType.PointerClick, OnGroupClicked, group, null);
            newGroup.AddComponent<EventGamepadAction>().SetEventGamepadAction(OnGroupClickedViaGamepad, group);
            Managers.GetManager<WindowsGamepadHandler>().SelectForController(newGroup);

            _addedGroups.Add(group);
        }

        public void OnOpenList()
        {
            // Turns off the parent's selectables while the list is open so gamepad navigation
            // stays inside the list. CloseList turns them back on.
            if (GetComponentInParent<SelectableEnabler>() != null)
                GetComponentInParent<SelectableEnabler>().SetSelectableEnabled(false);

            listContainer.SetActive(true);

            // Makes the list's first Selectable the gamepad default and closes the list on that
            // entry's callback. CloseList pops this entry again.
            GamepadConfig.Instance.AddCurrentStartOnInputChange(listContainer.GetComponentInChildren<Selectable>(), (context) =>
            {
                CloseList();
            });

            if (GamepadConfig.Instance.GetIsUsingController())
            {
                GamepadConfig.Instance.SelectCurrentDefault();
            }
        }

        void OnGroupClicked(EventTriggerCallbackData eventTriggerCallbackData)
        {
            SetSelectedGroup(eventTriggerCallbackData.group);
        }

        void OnGroupClickedViaGamepad(WorldObject _worldObject, Group _group, int itemIndex)
        {
            SetSelectedGroup(_group);
        }

        void SetSelectedGroup(Group _group)
        {
            _currentSelectedGroup = _group;
            groupDisplayer.SetGroupAndUpdateDisplay(_group, false, true);
            groupSelectedEvent?.Invoke(_group);

            // Holding the accessibility key keeps the list open so several groups can be picked in
            // a row; each pick then plays the UI open sound.
            if (!_playerMainController.GetPlayerInputDispatcher().IsPressingAccessibilityKey())
                CloseList();
            else
                Managers.GetManager<GlobalAudioHandler>().PlayUiOpen();
        }

        /// <summary>
        /// Updates the selection and preview only: it raises no groupSelectedEvent and leaves the
        /// list as it is.
        /// </summary>
        public void SetCurrentGroupSelected(Group _group)
        {
            _currentSelectedGroup = _group;
            groupDisplayer.SetGroupAndUpdateDisplay(_group, false, true);
        }

        public Group GetCurrentGroupSelected()
        {
            return _currentSelectedGroup;
        }

        public void CloseList()
        {
            listContainer.SetActive(false);
            Managers.GetManager<DisplayersHandler>().GetGroupInfosDisplayer().Hide();

            if (GetComponentInParent<SelectableEnabler>() != null)
                GetComponentInParent<SelectableEnabler>().SetSelectableEnabled(true);

            GamepadConfig.Instance.PopCurrentStartOnInputChange();

        }

        public void PopulateWithItems(List<GroupItem> itemsToPopulate)
        {
            // All items share this one default-built switches object.
            GroupInfosDisplayerBlocksSwitches groupInfosDisplayerBlocksSwitches = new GroupInfosDisplayerBlocksSwitches();

            ResetGroups();
            foreach (var item in itemsToPopulate)
            {
                // Items without an image are left out of the list.
                if (item.GetImage() == null)
                    continue;

                AddGroup(item, groupInfosDisplayerBlocksSwitches);
            }
        }

        public bool GetIsOpen()
        {
            return listContainer.activeSelf;
        }

        /// <summary>
        /// Corner buffer reused every frame so GetWorldCorners does not allocate.
        /// </summary>
        Vector3[] _worldCorners = new Vector3[4];

        /// <summary>
        /// Moves the list 10 units per step, up to 100 steps per frame, until both vertical edges
        /// lie within 0..Screen.height. For example, a bottom edge at -25 takes three upward steps
        /// and ends at 5.
        /// </summary>
        private void Update()
        {
            int attempts = 0;
            bool running = true;
            while (running && attempts < 100)
            {
                _listRectTransform.GetWorldCorners(_worldCorners);

                float top = Mathf.Max(_worldCorners[0].y, _worldCorners[1].y, _worldCorners[2].y, _worldCorners[3].y);
                float bottom = Mathf.Min(_worldCorners[0].y, _worldCorners[1].y, _worldCorners[2].y, _worldCorners[3].y);

                // When the list overflows both edges, moving it cannot help, so the loop stops
                // without moving it.
                if (bottom < 0 && (top > Screen.height))
                {
                    running = false;
                }
                else
                {
                    if (bottom < 0)
                        _listRectTransform.position += new Vector3(0, 10, 0);
                    else if (top > Screen.height)
                        _listRectTransform.position += new Vector3(0, -10, 0);
                    else
                        running = false;

                    attempts++;
                }
            }
        }

        public List<Group> GetAddedGroups()
        {
            return _addedGroups;
        }
    }
}
