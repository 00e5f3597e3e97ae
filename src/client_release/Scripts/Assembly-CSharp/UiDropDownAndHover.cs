/*
 * Wraps a child TMP_Dropdown with a label, per-option hover tooltips and a selection callback.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
  public class UiDropDownAndHover : MonoBehaviour
  {
    public TextMeshProUGUI label;
    public UiTooltip uiTooltip;
    private TMP_Dropdown dropdown;
    private List<string> localizedHoverTexts = new List<string>();
    public OnChangeSelection onChangeSelection;

    void OnEnable()
    {
      // The dropdown is looked up and cleared only on the first enable; until then, ClearOptions,
      // AddOptions and SelectOption do nothing.
      if(dropdown != null) { return; }
      dropdown = GetComponentInChildren<TMP_Dropdown>();
      dropdown.ClearOptions();
    }
    public void ClearOptions() {
      if(dropdown == null) { return;}
      dropdown.ClearOptions();
    }
    public void SetLabel(string _label) { label.text = _label; }
    public void AddOptions(List<string> _optionsLabel, List<string> _optionsHoverText) {
      if(dropdown == null) { return;}
      dropdown.AddOptions(_optionsLabel);
      // Hover texts must line up with the option labels by index. The list is stored by reference
      // and replaces any earlier list rather than appending to it.
      localizedHoverTexts = _optionsHoverText;
    }
    public void SelectOption(int _optionIndex) {
      if(dropdown == null) { return;}
      // Changes the shown selection without firing onChangeSelection.
      dropdown.SetValueWithoutNotify(_optionIndex);
    }
    public void OnHoverElement(GameObject _item) {
      // The option index is the item's sibling index less one, so sibling 3 reads hover text 2.
      int indexOfItem = _item.transform.GetSiblingIndex() - 1;
      uiTooltip.ShowTooltip(localizedHoverTexts[indexOfItem]);
    }
    public void OnHoverOutElement() { uiTooltip.HideTooltip(); }
    public void OnSelectionChanged() { if(onChangeSelection != null) { onChangeSelection(dropdown.value); } }
    public int GetIndexOfSelectedItem() { return dropdown.value; }
    public void Select() { dropdown.Select(); }
    public UnityEngine.UI.Selectable GetSelectable() { return dropdown; }
  }
}
