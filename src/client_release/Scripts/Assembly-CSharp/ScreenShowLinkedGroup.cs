/*
 * Shows the image of the first group linked through a LinkedGroupsProxy found on this object or a
 * parent, and redraws whenever the proxy reports a change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class ScreenShowLinkedGroup : MonoBehaviour
    {
        public Image imageOnScreen;

        void Start()
        {
            LinkedGroupsProxy linkedGroupsProxy = GetComponentInParent<LinkedGroupsProxy>();
            if (linkedGroupsProxy != null)
            {
                linkedGroupsProxy.OnLinkedGroupsUpdate += UpdateImage;
                // Draws the current links at once instead of waiting for the first update event.
                UpdateImage(linkedGroupsProxy.GetLinkedGroups());
            }
        }

        private void UpdateImage(System.Collections.ObjectModel.ReadOnlyCollection<Group> groups)
        {
            // Hidden first so an empty collection leaves no stale image; when several groups are
            // linked, only groups[0] is shown.
            imageOnScreen.enabled = false;

            if(groups.Count <= 0) { return; }

            imageOnScreen.enabled = true;
            imageOnScreen.sprite = groups[0].GetImage();
        }
    }
}
