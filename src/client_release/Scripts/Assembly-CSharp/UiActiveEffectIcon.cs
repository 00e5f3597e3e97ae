/*
 * Icon for an active effect, with a fill background that shows its remaining duration.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
  public class UiActiveEffectIcon : MonoBehaviour
  {
    public Image iconImage;
    public Image iconCompletionBackground;
    public void SetImage(Sprite _sprite) {
        iconImage.sprite = _sprite;
        // Unity clamps fillAmount to 0–1, so a new image starts with the background fully filled.
        iconCompletionBackground.fillAmount = 100;
    }
    public void SetDurationAmount(float _fillAmount) { iconCompletionBackground.fillAmount = _fillAmount; }
  }
}
