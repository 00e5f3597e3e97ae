/*
 * Runs timed effects on the player and shows one HUD icon per effect. ActivateEffect appends to
 * activeEffects and activeEffectsUi together, so the two lists share indexes. It also starts a
 * single coroutine that ticks once a second, counts every effect down, updates its icon fill, and
 * removes both entries when time runs out. The coroutine stops itself once no effects remain, and
 * the next activation starts a new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class PlayerEffects : MonoBehaviour
    {
        List<ActiveEffectOnPlayer> activeEffects = new List<ActiveEffectOnPlayer>();
        List<UiActiveEffectIcon> activeEffectsUi = new List<UiActiveEffectIcon>();
        GameObject listOfEffects;
        GameObject effectVisualContainer;
        /// <summary>
        /// Tick length in seconds, and also the amount taken off each effect per tick.
        /// </summary>
        int decreaseEffectsEvery = 1;
        Coroutine decreaseEffectsRoutine;

        void Start()
        {
            if (GameObject.Find("BaseStack") != null)
            {
                var hud = GameObject.Find("BaseStack");
                listOfEffects = hud.transform.Find("UI/HUD/CanvasHudBase" + "/" + "Effects").gameObject;
            }

            // The first child of the Effects container is a hidden template that is cloned for
            // each effect icon.
            var visual = listOfEffects.transform.GetChild(0).gameObject;
            effectVisualContainer = visual;
            visual.SetActive(false);
        }

        public void ActivateEffect(EffectOnPlayer _effectOnPlayer)
        {
            var newEffect = new ActiveEffectOnPlayer(_effectOnPlayer);
            activeEffects.Add(newEffect);
            CreateNewEffectUi(_effectOnPlayer);

            // Only one countdown runs at a time; the handle is cleared when the routine stops
            // itself.
            if (decreaseEffectsRoutine == null)
            {
                decreaseEffectsRoutine = StartCoroutine(DecreaseEffects(decreaseEffectsEvery));
            }
        }

        IEnumerator DecreaseEffects(float timeRepeat)
        {
            while (true)
            {
                // StopAllCoroutines stops every coroutine on this component. This pass then loops
                // over nothing and ends at the yield.
                if (activeEffects.Count == 0)
                {
                    decreaseEffectsRoutine = null;
                    StopAllCoroutines();
                }

                // Walking backwards keeps index i valid in both lists after a removal.
                for (int i = activeEffects.Count - 1; i > -1; i--)
                {
                    ActiveEffectOnPlayer activeEffect = activeEffects[i];
                    // The first pass runs as soon as the routine starts, before any wait, so an
                    // effect activated at that moment loses its first second at once.
                    activeEffect.SetDurationLeft(activeEffect.GetDurationLeft() - decreaseEffectsEvery);

                    // Fraction of time left, used as the icon fill: 10 seconds total with 9 left
                    // gives 0.9.
                    float perc = (float)activeEffect.GetDurationLeft() / (float)activeEffect.GetActiveEffect().GetEffectDuration();
                    activeEffectsUi[i].SetDurationAmount(perc);

                    if (activeEffect.GetDurationLeft() <= 0)
                    {
                        activeEffects.Remove(activeEffect);
                        Destroy(activeEffectsUi[i].gameObject);
                        activeEffectsUi.RemoveAt(i);
                    }
                }


                yield return new WaitForSeconds(timeRepeat);
            }
        }

        /// <summary>
        /// Returns the earliest-added active effect of that type, or null when none is active.
        /// </summary>
        public ActiveEffectOnPlayer GetActiveFirstEffectOfType (DataConfig.EffectOnPlayerType _effect)
        {
            foreach (ActiveEffectOnPlayer aEffect in activeEffects)
            {
                if (aEffect.GetActiveEffect().GetEffectType() == _effect)
                {
                    return aEffect;
                }
            }

            return null;
        }

        void CreateNewEffectUi(EffectOnPlayer _effectOnPlayer)
        {
            var newEffect = Instantiate(effectVisualContainer, listOfEffects.transform);
            newEffect.SetActive(true);
            var effectIcon = newEffect.GetComponent<UiActiveEffectIcon>();
            effectIcon.SetImage(_effectOnPlayer.GetEffectIcon());
            activeEffectsUi.Add(effectIcon);
        }
    }
}
