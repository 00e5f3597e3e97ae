/*
 * Labels one grid of groups with the readable name of its set category; the title can be hidden or
 * shown again from outside.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    [RequireComponent(typeof(GridLayoutGroup))]
    public class GroupListGridDisplayer : MonoBehaviour
    {
        public DataConfig.GroupCategory groupCategory;
        
        public TMPro.TextMeshProUGUI titleLabel;
        
        public void HideTitle()
        {
            titleLabel.gameObject.SetActive(false);
        }
        
        public void SetTitle()
        {
            // Unlike HideTitle, this tolerates a grid that has no label.
            if(titleLabel == null)
                return;
            titleLabel.gameObject.SetActive(true);
            titleLabel.text = Readable.GetGroupCategory(groupCategory);
        }
    }
}
