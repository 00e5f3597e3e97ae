/*
 * Checkbox-style button that keeps its own bool state and shows it by setting the check mark's
 * alpha to 1 or 0. It also shows an optional tooltip on hover.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
  public class UiButtonBool : MonoBehaviour
  {
    public Image checkMark;
    public TextMeshProUGUI label;
    public UiTooltip uiTooltip;
    private bool state;
    public OnChangeButtonBool onChangeButtonBool;

    /// <summary>
    /// Sets the state without invoking onChangeButtonBool; only OnClick notifies listeners.
    /// </summary>
    public void SetState(bool _state) {
        state = _state;
        SetStatus();
    }
    public void SetButtonBoolLabel(string _label) { label.text = _label; }
    public void SetTooltipText(string _tooltipText) { uiTooltip?.SetTooltipText(_tooltipText); }
    private void SetStatus() { checkMark.color = new Color(checkMark.color.r, checkMark.color.g, checkMark.color.b, state ? 1 : 0); }
    public bool GetStatus() { return state; }
    public UnityEngine.UI.Selectable GetButton() { return GetComponentInChildren<UnityEngine.UI.Selectable>(); }
    /// <summary>
    /// Flips the state, redraws, then notifies listeners, who can read the new value through
    /// GetStatus.
    /// </summary>
    public void OnClick() {
        state = !state;
        SetStatus();
        if (onChangeButtonBool != null) { onChangeButtonBool(); }
    }
    public void OnHover() { uiTooltip?.ShowTooltip(); }
    public void OnHoverOut() { uiTooltip?.HideTooltip(); }
  }
}
