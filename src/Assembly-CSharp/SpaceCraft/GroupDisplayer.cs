/*
 * Draws a single group slot: its sprite, an optional name, a lock marker, a radial fill, and a
 * greyed or normal tint with optional background lines. List and tooltip displayers reset a slot
 * through SetGroupAndUpdateDisplay, then change only the tint or the fill with the smaller
 * setters.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class GroupDisplayer : MonoBehaviour
    {
        public Image image;
        public Image background;
        public Image backgroundLines;
        public Image fill;
        public TMPro.TextMeshProUGUI nameText;
        public GameObject ifLocked;
        /// <summary>
        /// Stored so that SetGreyedStatus, which is also called on its own later, can tell whether
        /// the lines may show.
        /// </summary>
        bool _showBackLines = false;

        public void SetGroupAndUpdateDisplay(Group group, bool greyed, bool showName = false, bool isLocked = false, bool showBackLines = false)
        {
            // Set before SetGreyedStatus below, because that call reads this flag.
            _showBackLines = showBackLines;
            if (group != null)
            {
                image.sprite = group.GetImage();
            }

            SetGreyedStatus(greyed);
            ifLocked.SetActive(isLocked);
            if (showName && group != null)
            {
                nameText.text = Readable.GetGroupName(group);
            }
            else
            {
                nameText.text = "";
            }

            // Runs after SetGreyedStatus so that a null group always ends with a transparent
            // image, whatever tint greying applied.
            if (group == null)
            {
                image.color = new Color(0, 0, 0, 0);
            }

            SetFillLevel(0);
        }

        /// <summary>
        /// Puts both images back to opaque white, which also clears any greyed tint; the background
        /// lines are left as they were.
        /// </summary>
        public void SetLockedDisplay(bool isLocked)
        {
            ifLocked.SetActive(isLocked);
            background.color = new Color(1, 1, 1, 1);
            image.color = new Color(1, 1, 1, 1);
        }

        public void SetFillLevel(float level)
        {
            fill.fillAmount = level;
        }

        public void SetGreyedStatus(bool greyed)
        {
            if (greyed)
            {
                // Greying keeps the background's own RGB and only lowers its alpha to 0.4.
                background.color = new Color(background.color.r, background.color.g, background.color.b, 0.4f);
                image.color = new Color(30, 30, 30, 0.35f);
            }
            else
            {
                background.color = new Color(1, 1, 1, 1);
                image.color = new Color(1, 1, 1, 1);
            }

            // Lines show only when requested and the slot is not greyed.
            backgroundLines.gameObject.SetActive(_showBackLines && !greyed);
        }
    }
}
