/*
 * A tooltip that hides itself at start and is shown or hidden by activating its own GameObject,
 * optionally after replacing its text.
 */
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
  /// <summary>
  /// Unity adds a TMP_Dropdown to any object this component is placed on if one is missing.
  /// </summary>
  [RequireComponent (typeof(TMP_Dropdown))]
  public class UiTooltip : MonoBehaviour
  {
    public TextMeshProUGUI hoverTextPlaceHolder;

    void Start() => this.gameObject.SetActive(false);

    public void ShowTooltip(string _text) {
      hoverTextPlaceHolder.text = _text;
      this.gameObject.SetActive(true);
    }

    public void ShowTooltip() { this.gameObject.SetActive(true); }
    public void SetTooltipText(string _text) { hoverTextPlaceHolder.text = _text; }
    public void HideTooltip() { this.gameObject.SetActive(false); }
  }
}
