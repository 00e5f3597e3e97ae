/*
 * After SetUpdate, skips one LateUpdate, then deactivates its whole GameObject on the next and
 * switches itself off.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ContentFitterHelper : MonoBehaviour
    {
        int _wait = 0;

        public void SetUpdate()
        {
            enabled = true;
            _wait = 1;
        }

        void LateUpdate()
        {
            if (_wait-- != 0) return;
            gameObject.SetActive(false);
            enabled = false;
        }
    }
}
