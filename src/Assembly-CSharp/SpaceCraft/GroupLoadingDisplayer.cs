/*
 * Shows one group as a loading indicator: it rebuilds a single slot with a description-only hover
 * tooltip, switches its rotators on or off, and can overlay a custom sprite or a question mark.
 * The slot built last can be read back through GetGroupDisplayer.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class GroupLoadingDisplayer : MonoBehaviour
    {
        public GameObject groupDisplayerContainer;
        public GameObject groupDisplayerGameObject;
        public Image customImage;
        public GameObject interoContainer;

        private GroupDisplayer groupDisplayer;

        public void SetDisplayLoadingGroup(Group _group, bool _rotate, bool _showInterogationPoint = false)
        {
            // The custom image is hidden on every call; only the sprite overload shows it again.
            customImage.gameObject.SetActive(false);
            var rotators = GetComponentsInChildren<RectTransformAutoRotate>();
            foreach (var rot in rotators)
            {
                rot.enabled = _rotate;
            }

            gameObject.SetActive(true);
            // Any previous slot is destroyed, so the container holds just one.
            GameObjects.DestroyAllChildren(groupDisplayerContainer);

            var _infosDisplayerGroup = new GroupInfosDisplayerBlocksSwitches();
            _infosDisplayerGroup.showDescription = true;
            
            GameObject child = Instantiate(groupDisplayerGameObject, groupDisplayerContainer.transform);
            groupDisplayer = child.GetComponent<GroupDisplayer>();
            
            groupDisplayer.SetGroupAndUpdateDisplay(_group, false, false, false);
            // A null group gets a blank slot with no hover tooltip.
            if (_group != null)
            {
                var newHover = child.AddComponent<EventHoverShowGroup>();
                newHover.SetHoverGroupEvent(_group, _infosDisplayerGroup, Vector2.zero);
            }

            groupDisplayerContainer.SetActive(true);
            interoContainer.SetActive(false);
            SetShowInterogationPoint(_showInterogationPoint);
        }
        
        public void SetDisplayLoadingGroup(Group _group, bool _rotate, Sprite image)
        {
            // Always calls the other overload without a question mark; a null sprite leaves the
            // custom image hidden.
            SetDisplayLoadingGroup(_group, _rotate);
            if (image != null)
            {
                customImage.gameObject.SetActive(true);
                customImage.sprite = image;
            }
        }

        void SetShowInterogationPoint(bool _show)
        {
            interoContainer.SetActive(_show);
        }
        
        public GroupDisplayer GetGroupDisplayer()
        {
            return groupDisplayer;
        }
    }
}
