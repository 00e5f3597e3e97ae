/*
 * A GameEvent variant that toggles a set of objects on and off at a fixed rate from Start until
 * the event completes, then leaves them shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class GameEventBlink : GameEvent
    {
        public float blinkEvery = 0.5f;
        public List<GameObject> toBlinkGameObjects;

        private bool isHidden = false;

        /// <summary>
        /// Unity calls this Start in place of the base one, so base.Start is called explicitly
        /// after the blink loop begins.
        /// </summary>
        private void Start()
        {
            StartCoroutine(BlinkCoroutine (blinkEvery));
            base.Start();
        }

        private IEnumerator BlinkCoroutine(float timeRepeat)
        {
            while (true)
            {
                // The first pass shows the objects, and then they alternate every timeRepeat
                // seconds.
                isHidden = !isHidden;
                SetGameObjectsStatus(isHidden);
                yield return new WaitForSeconds(timeRepeat);
            }
        }

        public override void UpdateEvent()
        {
            if (eventState >= 1f)
            {
                SetGameObjectsStatus(true);
                // Stops every coroutine on this component, including the base polling loop if it
                // is still running.
                StopAllCoroutines();
            }
        }

        private void SetGameObjectsStatus(bool show)
        {
            foreach (GameObject gameObject in toBlinkGameObjects)
            {
                gameObject.SetActive(show);
            }
        }
    }
}
