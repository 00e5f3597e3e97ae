/*
 * A labelled float slider with a value readout and a tooltip. Manual sliding rounds the value to
 * one decimal and notifies onChangeSliderFloat.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
  public class UiSliderFloat : MonoBehaviour
  {
    public TextMeshProUGUI textLabel;
    public TextMeshProUGUI textValue;
    public Slider slider;
    public UiTooltip uiTooltip;
    public OnChangeSliderFloat onChangeSliderFloat;

    public void SetDataForSlider(float _value, float _min, float _max, string _label, string _tooltipText = null) {
      // The range is set before the value so the value is not clamped against the previous range;
      // nothing is notified here.
      slider.minValue = _min;
      slider.maxValue = _max;
      slider.value = _value;
      textLabel.text = _label;
      textValue.text = _value.ToString();
      uiTooltip.SetTooltipText(_tooltipText);
    }
    public Slider GetSlider() { return slider; }
    public float GetValue() { return slider.value; }
    public void OnSlide() {
      // Rounds to one decimal before showing the value, so 2.46 becomes 2.5.
      slider.value = (float)Math.Round(slider.value, 1);
      textValue.text = slider.value.ToString();
      if(onChangeSliderFloat != null) { onChangeSliderFloat(); }
    }
    public void OnHover() { uiTooltip.ShowTooltip(); }
    public void OnHoverOut() { uiTooltip.HideTooltip(); }
  }
}
