/*
 * One selectable entry for a world instance, showing its label, difficulty, rarity, time left and
 * required ingredients. Its open and close buttons both route through a single callback that
 * receives this selector.
 */
using TMPro;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace SpaceCraft
{
  public class UiWorldInstanceSelector : MonoBehaviour
  {
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI rarity;
    public TextMeshProUGUI difficulty;
    public TextMeshProUGUI duration;
    public GroupList requiredIngredientList;
    public GameObject buttonOpen;
    public GameObject buttonClose;
    Action<UiWorldInstanceSelector> _callback;
    WorldInstanceData _worldInstanceData;

    public void SetValues(WorldInstanceData worldInstanceData, List<Group> groups, List<bool> groupsAvailabilty, Action<UiWorldInstanceSelector> callback, bool showCloseButtonInsteadOfOpen = false) {
      nameText.text = worldInstanceData.GetSeedLabel();
      _callback = callback;
      _worldInstanceData = worldInstanceData;
      // Shown one higher than stored, so a level of 0 reads 1; the same applies to rarity.
      difficulty.text = (worldInstanceData.GetDifficultyLevel() + 1).ToString();
      rarity.text = (worldInstanceData.GetLootRarirityLevel() + 1).ToString();
      UpdateWorldInstanceSelectorTime(worldInstanceData);

      requiredIngredientList.ClearGrid();
      buttonOpen.SetActive(false);

      // With no groups, no ingredients are listed and the open button stays hidden.
      if(groups != null) {
        requiredIngredientList.AddGroups(groups);
        requiredIngredientList.SetGroupsAvailability(groupsAvailabilty);

        // Open is offered only when no ingredient is marked unavailable, or always when running in
        // the editor.
        bool everythingAvailable = !groupsAvailabilty.Contains(false) || UnityEngine.Application.isEditor;
        buttonOpen.SetActive(everythingAvailable);
        buttonClose.SetActive(false);
      }

      // This flag overrides the above, showing close and hiding open.
      if (showCloseButtonInsteadOfOpen)
      {
        buttonClose.SetActive(true);
        buttonOpen.SetActive(false);
      }
    }

    public void UpdateWorldInstanceSelectorTime(WorldInstanceData worldInstanceData, bool showSecondsWithMinutes = false) {
      int timeLeft = worldInstanceData.GetTimeLeft();
      // Above 60 seconds, whole minutes are shown by integer division: 125 gives "2 m", or "2 m 5
      // s" with seconds. Exactly 60 still reads "60 s".
      if (timeLeft > 60) {
        duration.text = (timeLeft / 60).ToString() + " m";
        if (showSecondsWithMinutes) {
          duration.text += " " + (timeLeft % 60).ToString() + " s";
        }
      } else {
          duration.text = timeLeft.ToString() + " s";
      }
    }

    public void OnClickButton() { _callback(this); }
    public WorldInstanceData GetAssociatedWorldInstanceData() { return _worldInstanceData; }
  }
}
