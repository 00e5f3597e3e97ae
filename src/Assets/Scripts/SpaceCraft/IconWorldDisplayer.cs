/*
 * Places a world-space canvas icon at a given point, turns it toward the viewing entity and sizes
 * it by distance. It then fills the icon over about twenty frames. ShowIcon sets the icon up and
 * enables the component. Update advances the radial fill each frame and disables the component
 * once the fill is full.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    [RequireComponent(typeof(Canvas))]
    public class IconWorldDisplayer : MonoBehaviour
    {

        public Image iconContainer;
        public Sprite iconDeconstruct;

        public void ShowIcon(Vector3 _position, GameObject _lookingEntity, Sprite _iconToShow)
        {
            gameObject.transform.position = _position;
            gameObject.transform.LookAt(_lookingEntity.transform);

            float distance = Vector3.Distance(_position, _lookingEntity.transform.position);
            // Scale is distance / 5, clamped to [0.7, 2]. For example, 2 units gives 0.4 and
            // becomes 0.7, 7.5 gives 1.5, and 20 gives 4 and becomes 2.
            float baseScale = Mathf.Max(.7f, distance / 5);
            baseScale = Mathf.Min(2, baseScale);
            GetComponent<RectTransform>().localScale = new Vector3(baseScale, baseScale, baseScale);
            // A null sprite falls back to iconDeconstruct.
            iconContainer.sprite = _iconToShow != null ? _iconToShow : iconDeconstruct;
            gameObject.SetActive(true);

            // The fill restarts at 0 on every call so Update can replay the fill from empty.
            // CancelInvoke drops any Invoke calls still queued on this component.
            iconContainer.fillAmount = 0;
            CancelInvoke();
            enabled = true;
        }

        void Update()
        {
            // Image clamps fillAmount to 0–1, so the value reaches exactly 1 and then stops the
            // per-frame update.
            iconContainer.fillAmount += 0.05f;
            if (iconContainer.fillAmount >= 1)
            {
                enabled = false;
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
