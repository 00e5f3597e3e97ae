/*
 * A map marker whose icon image is set from a sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
  public class MapMarker : MonoBehaviour
  {
    public Image iconContainer;
    public void SetIcon(Sprite _icon) { iconContainer.sprite = _icon; }
  }
}
