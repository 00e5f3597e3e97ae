/*
 * Shows a grid of group slots, each with a hover tooltip. After showMoreAt slots, a "more" marker
 * is inserted and the mask clips the overflow. Hovering the list lifts the mask and sizes a
 * background to hold every row; leaving restores the mask and hides the background. ClearGrid must
 * be called before refilling, because it also resets the list that SetGroupsAvailability indexes
 * into.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class GroupList : MonoBehaviour
    {
        public GameObject grid;
        public GameObject groupDisplayerGameObject;
        public GameObject imageMore;
        public GameObject background;
        /// <summary>
        /// Slot count after which the "more" marker is inserted; zero or less never inserts it.
        /// </summary>
        public int showMoreAt;
        /// <summary>
        /// Slots in the order they were added; SetGroupsAvailability relies on this order.
        /// </summary>
        private List<GroupDisplayer> groupsDisplayer = new List<GroupDisplayer>();

        private void Start()
        {
            imageMore.SetActive(false);
            GetComponentInChildren<RectMask2D>().enabled = true;
            EventsHelpers.AddTriggerEvent(gameObject,
                UnityEngine.EventSystems.EventTriggerType.PointerEnter, OnGroupListHovered);
            EventsHelpers.AddTriggerEvent(gameObject,
                UnityEngine.EventSystems.EventTriggerType.PointerExit, OnGroupListHoveredOut);
            if (background != null)
            {
                background.SetActive(false);
            }
        }

        public void ClearGrid()
        {
            imageMore.SetActive(false);
            // Destroying the grid children also removes any "more" marker copy.
            groupsDisplayer.Clear();
            GameObjects.DestroyAllChildren(grid);
        }

        public GameObject AddGroup(Group _group,
            GroupInfosDisplayerBlocksSwitches _infosDisplayerGroup = null, bool _showBacklines = false)
        {
            // With no switches given, the tooltip uses all-default switches.
            if (_infosDisplayerGroup == null)
            {
                _infosDisplayerGroup = new GroupInfosDisplayerBlocksSwitches();
            }

            // Fires once, when the (showMoreAt+1)th slot is being added: with showMoreAt 5, the
            // marker is inserted after the fifth slot and before the sixth.
            if (showMoreAt > 0 && groupsDisplayer.Count == showMoreAt)
            {
                GameObject showMore = Instantiate(imageMore, grid.transform);
                showMore.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                showMore.SetActive(true);
            }

            GameObject child = Instantiate(groupDisplayerGameObject, grid.transform);
            child.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            var groupDisplayer = child.GetComponent<GroupDisplayer>();
            groupDisplayer.SetGroupAndUpdateDisplay(_group, false, false, false, _showBacklines);
            groupsDisplayer.Add(groupDisplayer);
            var newHover = child.AddComponent<EventHoverShowGroup>();
            newHover.SetHoverGroupEvent(_group, _infosDisplayerGroup, Vector2.zero);
            return child;
        }

        public void AddGroups(List<Group> _groups, GroupInfosDisplayerBlocksSwitches _infosDisplayerGroup = null, bool _showBacklines = false)
        {
            for (int i = 0; i < _groups.Count; i++)
            {
                AddGroup(_groups[i], _infosDisplayerGroup, _showBacklines);
            }
        }

        /// <summary>
        /// Greys each slot whose flag is false; the list must be at least as long as the number of
        /// slots added.
        /// </summary>
        public void SetGroupsAvailability(List<bool> _availableStatus)
        {
            for (int i = 0; i < groupsDisplayer.Count; i++)
            {
                groupsDisplayer[i].SetGreyedStatus(!_availableStatus[i]);
            }
        }

        public void SetGridCellSize(Vector2 _size, Vector2 _spacing)
        {
            grid.GetComponent<GridLayoutGroup>().cellSize = _size;
            grid.GetComponent<GridLayoutGroup>().spacing = _spacing;
        }

        private void OnGroupListHovered(EventTriggerCallbackData eventTriggerCallbackData = null)
        {
            // Lifts the clipping so every slot, not just the first rows, is visible while hovered.
            GetComponentInChildren<RectMask2D>().enabled = false;
            if (background == null)
            {
                return;
            }

            var nbChildren = grid.GetComponentsInChildren<GroupDisplayer>().Count();
            if (nbChildren <= showMoreAt)
            {
                return;
            }

            // Adds one cell for the "more" marker, which sits in the grid too.
            if (nbChildren > showMoreAt) //plus +1
                nbChildren++;

            background.SetActive(true);
            RectTransform rowRectTransform = background.GetComponent<RectTransform>();
            GridLayoutGroup rowGridLayout = grid.GetComponent<GridLayoutGroup>();

            // Cells per row are derived from the background width; e.g. width 400, cell 80,
            // spacing 20 gives 4.
            float nbCellPerRow = Mathf.Round(rowRectTransform.sizeDelta.x / (rowGridLayout.cellSize.x + rowGridLayout.spacing.x));

            // Rows are rounded up: 9 slots plus the marker make 10 cells, 10 / 4 = 2.5, so 3 rows,
            // each cell height plus spacing tall, with 15 padding added after.
            float sizeRow = (rowGridLayout.cellSize.y + rowGridLayout.spacing.y) * Mathf.Ceil(nbChildren / nbCellPerRow);
            float padding = 15;
            background.GetComponent<RectTransform>().sizeDelta = new Vector2(rowRectTransform.sizeDelta.x, sizeRow + padding);
        }

        private void OnGroupListHoveredOut(EventTriggerCallbackData eventTriggerCallbackData = null)
        {
            GetComponentInChildren<RectMask2D>().enabled = true;
            if (background != null)
            {
                background.SetActive(false);
            }
        }
    }
}
