/*
 * Loops an Image's fill amount up to 1 and back to 0, adding speedFill every frame rather than per
 * second. It runs from the start only with autoStart; otherwise it runs once StartAutoFill sets
 * the speed and enables it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    [RequireComponent(typeof(Image))]
    public class ImageAutoFill : MonoBehaviour
    {
        public bool autoStart;
        public float speedFill;
        Image image;
        public void Start()
        {
            enabled = false;
            if (autoStart)
                enabled = true;
        }
        void Update()
        {
            if (image == null)
                image = GetComponent<Image>();
            image.fillAmount += speedFill;
            if (image.fillAmount >= 1)
                image.fillAmount = 0;
        }

        public void StartAutoFill(float _speedFill)
        {
            speedFill = _speedFill;
            enabled = true;
        }
    }
}
