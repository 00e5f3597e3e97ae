/*
 * Renders one information row in one of two modes. SetDisplay shows text, an optional image and an
 * icon chosen by the information type, and hides the group list. SetGroupList blanks the text and
 * shows a grid of groups, whose availability SetGroupListGroupsAvailability can then mark.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class InformationDisplayer : MonoBehaviour
    {
        public TextMeshProUGUI textPlaceHolder;
        public Image imageContainer;
        public Image iconContainer;
        public Sprite spriteDrop;
        public Sprite spriteInInventory;
        public Sprite spriteOutInventory;
        public Sprite spriteTutorial;
        public Sprite spritePin;
        public GroupList groupList;

        public void SetDisplay(string _text, Sprite _sprite, DataConfig.UiInformationsType _uiInfoType)
        {
            groupList.gameObject.SetActive(false);
            textPlaceHolder.text = _text;
            // A null sprite makes the image fully transparent rather than clearing it, so any
            // earlier sprite stays assigned but is not seen.
            if (_sprite != null)
                imageContainer.sprite = _sprite;
            else
                imageContainer.color = new Color(0, 0, 0, 0);

            // For a type not listed in this chain, the icon keeps whatever sprite it had before.
            if (_uiInfoType == DataConfig.UiInformationsType.DropOnFloor)
            {
                iconContainer.sprite = spriteDrop;
            }
            else if (_uiInfoType == DataConfig.UiInformationsType.InInventory)
            {
                iconContainer.sprite = spriteInInventory;
            }
            else if (_uiInfoType == DataConfig.UiInformationsType.OutInventory)
            {
                iconContainer.sprite = spriteOutInventory;
            }
            else if (_uiInfoType == DataConfig.UiInformationsType.Tutorial)
            {
                iconContainer.sprite = spriteTutorial;
            }
            else if (_uiInfoType == DataConfig.UiInformationsType.PinnedRecipe)
            {
                iconContainer.sprite = spritePin;
            }
        }

        public void SetGroupList(List<Group> _groups, bool _showBacklines = false)
        {
            textPlaceHolder.text = "";
            groupList.gameObject.SetActive(true);
            // The grid is cleared before adding, so each call replaces the groups instead of
            // appending to them.
            groupList.ClearGrid();
            groupList.AddGroups(_groups, null, _showBacklines);
        }

        public void SetGroupListGroupsAvailability(List<bool> _availableStatus)
        {
            // The flags are passed to GroupList unchanged, and GroupList decides what each index
            // means.
            groupList.SetGroupsAvailability(_availableStatus);
        }
    }
}
