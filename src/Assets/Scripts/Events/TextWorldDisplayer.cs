/*
 * Shows a world-space text label with a filling losange image at a point, and keeps it turned
 * toward a given entity. ShowTo places, scales and sizes the label and enables updates. Update
 * keeps it facing the entity and fills the image until the entity is gone, and Hide deactivates
 * it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    [RequireComponent (typeof (Canvas))]
    public class TextWorldDisplayer : MonoBehaviour
    {
        public TextMeshProUGUI textContainer;
        public Image losange;
        public GameObject background;
        GameObject lookingEntity;
        Canvas canvas;

        public static bool HideText
        {
            get; set;
        }

        public void ShowTo (string _text, Vector3 _position, GameObject _lookingEntity, bool _refreshLosange = true)
        {
            if (canvas == null) canvas = GetComponent<Canvas>();
            gameObject.transform.position = _position;
            // The camera's up direction is used as the up vector, so the label stays upright
            // relative to the view.
            gameObject.transform.LookAt (
                _lookingEntity.transform, Camera.main.transform.rotation * Vector3.up
                );
            lookingEntity = _lookingEntity;
            float distance = Vector3.Distance (_position, _lookingEntity.transform.position);
            // Scale is distance / 5 clamped to the range 0.7 to 2. For example, distance 2 gives
            // 0.7, distance 7.5 gives 1.5 and distance 15 gives 2.
            float scaleFactor = Mathf.Max (0.7f, distance / 5f);
            scaleFactor = Mathf.Min (2, scaleFactor);
            GetComponent<RectTransform>().localScale = new Vector3 (scaleFactor, scaleFactor, scaleFactor);
            if (_refreshLosange)
                losange.fillAmount = 0;
            textContainer.text = _text;
            enabled = true;
            gameObject.SetActive (true);

            // Size follows the text's preferred size plus padding, with a minimum of 2 wide and
            // 0.5 high, and the background copies it.
            float width = Mathf.Max (2f, textContainer.preferredWidth + 0.5f);
            float height = textContainer.preferredHeight + 0.35f;
            textContainer.GetComponent<RectTransform>().sizeDelta = new Vector2 (width, Mathf.Max (0.5f, height));
            background.GetComponent<RectTransform>().sizeDelta = textContainer.GetComponent<RectTransform>().sizeDelta;
        }

        void Update()
        {
            // The static HideText flag hides the canvas of every updating label. The canvas is
            // only fetched in ShowTo.
            if (canvas != null) canvas.enabled = !HideText;
            if (lookingEntity == null)
            {
                enabled = false;
                return;
            }
            // The fill rises by 0.025 per frame, so it is full after 40 frames.
            losange.fillAmount += 0.025f;
            gameObject.transform.LookAt (
                lookingEntity.transform, Camera.main.transform.rotation * Vector3.up
                );
        }

        public void Hide()
        {
            enabled = false;
            gameObject.SetActive (false);
        }

    }
}
