/*
 * Shows a world-space text label at a point, facing the viewing entity and scaled by distance. The
 * text is typed out one character at a time while a diamond image fills over about twenty frames.
 * Hide hides the label only after a delay.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    [RequireComponent(typeof(Canvas))]
    public class ItemWorldDislpayer : MonoBehaviour
    {
        public TextHelperOneCharAtTime textHelperOneCharAtTime;
        public Image losange;

        public void ShowTo(string text, Vector3 position, GameObject lookingEntity)
        {
            gameObject.transform.position = position;
            gameObject.transform.LookAt(lookingEntity.transform);

            float distance = Vector3.Distance(position, lookingEntity.transform.position);
            // Scale is distance / 5, clamped to [0.5, 2]. For example, 1 unit gives 0.2 and
            // becomes 0.5, and 20 gives 4 and becomes 2.
            float baseScale = Mathf.Max(.5f, distance / 5);
            baseScale = Mathf.Min(2, baseScale);
            GetComponent<RectTransform>().localScale = new Vector3(baseScale, baseScale, baseScale);
            textHelperOneCharAtTime.StartWriting(0.03f, text);
            losange.fillAmount = 0;
            // Cancels a RealHide still pending from Hide, so showing the label again within 1.25 s
            // keeps it visible.
            CancelInvoke();
            enabled = true;
            gameObject.SetActive(true);

        }

        void Update()
        {
            losange.fillAmount += 0.05f;
            if (losange.fillAmount >= 1)
            {
                enabled = false;
            }
        }

        public void Hide()
        {
            // The label stays on screen for 1.25 s before RealHide deactivates it.
            Invoke("RealHide", 1.25f);
        }

        void RealHide()
        {
            gameObject.SetActive(false);
        }

    }
}
