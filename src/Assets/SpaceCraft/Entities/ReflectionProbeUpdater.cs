/*
 * Re-renders a reflection probe when the sky colour changes enough, with a rate limit. Colours are
 * compared by the sum of their RGB channels. A change inside the minimum interval is deferred to a
 * coroutine that renders the most recently requested colour once the interval has passed.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    public class ReflectionProbeUpdater : MonoBehaviour
    {
        public ReflectionProbe reflectionProbe;
        private float minDiffBetweenProbeChange = 0.1f;
        private float minTimeBetweenProbeChange = 0.15f;
        private float lastAppliedSumOfSkyColorForProbe;
        private float lastProbeChangeTime = 0;
        private Color lastAskedColor;
        /// <summary>
        /// Performance-adjusted thresholds; they are clamped so they never drop below the base
        /// values of 0.1 and 0.15.
        /// </summary>
        private float minDiffBetweenProbeChangePerfed;
        private float minTimeBetweenProbeChangePerfed;

        private void Start()
        {
            UpdateProbePerfedValues();
        }

        /// <summary>
        /// Public so the thresholds can be recomputed when the performance level changes, not only
        /// at Start.
        /// </summary>
        public void UpdateProbePerfedValues()
        {
            // Perform that it less perform as we're lowering
            minDiffBetweenProbeChangePerfed =
                Performances.ReduceFloatAccordingToLevel(minDiffBetweenProbeChange,
                    -(int)PlayerMainController.PlayerEffectsType.ReflectionProbeUpdateMoins);
            minTimeBetweenProbeChangePerfed =
                Performances.ReduceFloatAccordingToLevel(minTimeBetweenProbeChange,
                    -(int)PlayerMainController.PlayerEffectsType.ReflectionProbeUpdateMoins);
            if (minDiffBetweenProbeChangePerfed < minDiffBetweenProbeChange)
            {
                minDiffBetweenProbeChangePerfed = minDiffBetweenProbeChange;
            }

            if (minTimeBetweenProbeChangePerfed < minTimeBetweenProbeChange)
            {
                minTimeBetweenProbeChangePerfed = minTimeBetweenProbeChange;
            }
        }

        public void UpdateProbe(Color _skyBoxColor)
        {
            var _sumOfColorRGBFinal = _skyBoxColor.r + _skyBoxColor.g + _skyBoxColor.b;

            // For example, a last applied sum of 1.2 and a new sum of 1.35 give a diff of 0.15,
            // above 0.1, so a render is due.
            var diff = Mathf.Abs(_sumOfColorRGBFinal - lastAppliedSumOfSkyColorForProbe);
            if (Time.time - lastProbeChangeTime < minTimeBetweenProbeChangePerfed
                && diff > minDiffBetweenProbeChangePerfed)
            {
                // Restarting the coroutine keeps at most one deferred render pending and pushes it
                // back by a full interval on each new request.
                StopAllCoroutines();
                StartCoroutine(RenderProbe(minTimeBetweenProbeChangePerfed));
            }
            else if (diff > minDiffBetweenProbeChangePerfed)
            {
                RefreshReflectionProbe(_sumOfColorRGBFinal);
            }

            // Stored after the coroutine starts, which is fine because the coroutine reads it only
            // after its first wait.
            lastAskedColor = _skyBoxColor;
        }

        private void RefreshReflectionProbe(float _sumOfColorRGBFinal)
        {
            reflectionProbe.RenderProbe();
            lastProbeChangeTime = Time.time;
            lastAppliedSumOfSkyColorForProbe = _sumOfColorRGBFinal;

            // Clean Queue if more that One
            StopAllCoroutines();
        }

        private IEnumerator RenderProbe(float timeRepeat)
        {
            while (true)
            {
                yield return new WaitForSeconds(timeRepeat);
                RefreshReflectionProbe(lastAskedColor.r + lastAskedColor.g + lastAskedColor.b);
            }
        }
    }
}
