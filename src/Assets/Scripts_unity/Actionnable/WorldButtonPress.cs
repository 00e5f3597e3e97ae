/*
 * PushButton restarts one coroutine that lerps the local position from rest to rest plus
 * pressOffset over half of pressDuration, then back over the other half, and finally snaps to
 * rest.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    // A button in the world that sinks in when pushed and comes back.
    public class WorldButtonPress : MonoBehaviour
    {
        public Vector3 pressOffset = new Vector3(0f, -0.02f, 0f);
        public float pressDuration = 0.2f;

        private Vector3 _restPosition;
        private bool _pressing;

        public void PushButton()
        {
            // Mid-press the button is offset, so taking its position as rest then would leave it
            // lower after each repeated push; the running press's rest is kept.
            if (!_pressing)
            {
                _restPosition = transform.localPosition;
            }
            StopAllCoroutines();
            StartCoroutine(Press());
        }

        private IEnumerator Press()
        {
            _pressing = true;
            // Floored at 0.01 s, so a zero duration never divides by zero in time / half.
            float half = Mathf.Max(pressDuration * 0.5f, 0.01f);
            for (float time = 0f; time < half; time += Time.deltaTime)
            {
                transform.localPosition = Vector3.Lerp(_restPosition, _restPosition + pressOffset, time / half);
                yield return null;
            }
            for (float time = 0f; time < half; time += Time.deltaTime)
            {
                transform.localPosition = Vector3.Lerp(_restPosition + pressOffset, _restPosition, time / half);
                yield return null;
            }
            transform.localPosition = _restPosition;
            _pressing = false;
        }
    }
}
