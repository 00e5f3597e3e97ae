/*
 * Fills a stage row's image, name and unlock-value text from the given arguments. It has no state
 * or logic of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class TerraStageDisplayer : MonoBehaviour
    {
        public Image image;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI terraValue;

        public void SetTerraStageDisplay(Sprite _sprite, string _name, string _unlockValue)
        {
            image.sprite = _sprite;
            nameText.text = _name;
            terraValue.text = _unlockValue;
        }
    }
}
