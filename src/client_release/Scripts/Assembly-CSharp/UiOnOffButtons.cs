/*
 * A pair of on and off check marks, only one visible at a time, that reports the chosen value to
 * uiOnOffButtonsClick.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SpaceCraft
{
  public class UiOnOffButtons : MonoBehaviour
  {
    public Image onCheckMark;
    public Image offCheckMark;
    public UiOnOffButtonsClick uiOnOffButtonsClick;

    /// <summary>
    /// Setting the status in code goes through the click handlers, so the callback fires here as
    /// well.
    /// </summary>
    public void SetStatusOfOnOffButtons(bool _isOn) {
        if(_isOn) { OnClickOn(); }
        else { OnClickOff(); }
    }
    public void OnClickOn() {
        // Alpha 1 shows a mark and alpha 0 hides it, keeping its colour.
        onCheckMark.color = new Color(onCheckMark.color.r, onCheckMark.color.g, onCheckMark.color.b, 1);
        offCheckMark.color = new Color(offCheckMark.color.r, offCheckMark.color.g, offCheckMark.color.b, 0);
        uiOnOffButtonsClick(true);
    }
    public void OnClickOff() {
        onCheckMark.color = new Color(onCheckMark.color.r, onCheckMark.color.g, onCheckMark.color.b, 0);
        offCheckMark.color = new Color(offCheckMark.color.r, offCheckMark.color.g, offCheckMark.color.b, 1);
        uiOnOffButtonsClick(false);
    }
  }
}
