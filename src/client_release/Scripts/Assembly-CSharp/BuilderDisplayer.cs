/*
 * Shows or hides the snaps icon on this canvas; the icon starts hidden and SetSnapsIconStatus
 * toggles it afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
  [RequireComponent (typeof(Canvas))]
  public class BuilderDisplayer : MonoBehaviour
  {
    public Image snapsIcon;

    private void Start()
    {
      this.SetSnapsIconStatus(false);
    }

    public void SetSnapsIconStatus(bool _show) => this.snapsIcon.gameObject.SetActive(_show);
  }
}
