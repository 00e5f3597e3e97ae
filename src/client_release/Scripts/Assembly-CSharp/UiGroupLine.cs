/*
 * One row showing a group's image, name, label and quantity. Optional plus and minus buttons
 * report the row, its group and an offset to a callback. SetValues hides the buttons, so
 * SetButtons must be called after it to show them.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
  public class UiGroupLine : MonoBehaviour
  {
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI quantityText;
    public TextMeshProUGUI labelText;
    public Image imageContainer;
    public GameObject plusMinusContainer;
    private Action<UiGroupLine, Group, int> _callback;
    private Group _group;

    public void SetValues(
      Group group,
      int quantity,
      string label,
      string replaceInLabel = null)
    {
      this._group = group;
      this.nameText.text = Readable.GetGroupName(group);
      // For an item that unlocks another group, the unlocked group's name is shown instead.
      if (group is GroupItem && (group as GroupItem).GetUnlocksGroup() != null)
        this.nameText.text = Readable.GetGroupName((group as GroupItem).GetUnlocksGroup());
      // A non-empty replaceInLabel is removed from every place it occurs in the name.
      if (replaceInLabel != null && !(replaceInLabel == ""))
        this.nameText.text = this.nameText.text.Replace(replaceInLabel, "");
      this.labelText.text = label;
      this.UpdateQuantity(quantity);
      this.imageContainer.sprite = group.GetImage();
      this.plusMinusContainer.SetActive(false);
    }

    public void SetButtons(Action<UiGroupLine, Group, int> callback)
    {
      this._callback = callback;
      this.plusMinusContainer.SetActive(true);
      // Makes room for the buttons. Each call moves the label a further 115 units left and narrows
      // the name by 65, so repeated calls keep shifting them.
      Vector3 position = this.labelText.GetComponent<RectTransform>().transform.position;
      this.labelText.GetComponent<RectTransform>().transform.position = new Vector3(position.x - 115f, position.y, position.z);
      Vector2 sizeDelta = this.nameText.GetComponent<RectTransform>().sizeDelta;
      this.nameText.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeDelta.x - 65f, sizeDelta.y);
    }

    public void UpdateQuantity(int quantity) => this.quantityText.text = quantity.ToString();

    public void OnClickPlusMinus(int offset) => this._callback(this, this._group, offset);
  }
}
