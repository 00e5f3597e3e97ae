/*
 * Drives a full-screen overlay through one static instance: it starts inactive, can snap to opaque
 * and fade out, and shows or fades its logo and ending-text children. Every fade goes through the
 * Fade coroutine, which changes only the alpha of an Image found among the children.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class BlackScreen : MonoBehaviour
    {
        public static BlackScreen Instance;
        [SerializeField]
        private GameObject _logoGame;
        [SerializeField]
        private GameObject _logoStudio;
        [SerializeField]
        private GameObject _endingText;

        void Awake()
        {
            Instance = this;
            // Hidden at load, and AppearAndFade reactivates it.
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void AppearAndFade(float beforeFadeTime = .15f, float fadeTime = .5f)
        {
            // Stops every running fade on this component, including logo fades, so an earlier fade
            // cannot overwrite the alpha set below.
            StopAllCoroutines();
            gameObject.SetActive(true);
            Image _image = GetComponentInChildren<Image>();
            Color _color = _image.color;
            _color.a = 1;
            _image.color = _color;
            // With a fadeTime of 0 or less, the screen stays opaque until something else changes
            // it.
            if (fadeTime > 0)
            {
                StartCoroutine(FadeSequence(beforeFadeTime, fadeTime));
            }
        }

        public void DisplayEndingText(bool active, string text = null)
        {
            _endingText.SetActive(active);
            // Non-empty text is passed to the typewriter helper, while null or empty text only
            // toggles visibility.
            if (!string.IsNullOrEmpty(text))
            {
                _endingText.GetComponentInChildren<TextHelperOneCharAtTime>().StartWriting(.01f, text);
            }
        }

        public void DisplayLogoGame(bool active, float fadeTime = 0)
        {
            DisplayLogo(active, _logoGame, fadeTime);
        }

        public void DisplayLogoStudio(bool active, float fadeTime = 0)
        {
            DisplayLogo(active, _logoStudio, fadeTime);
        }

        private void DisplayLogo(bool active, GameObject logo, float fadeTime)
        {
            // Showing with a fade activates the logo and fades it in from alpha 0. Hiding with a
            // fade leaves the logo active at alpha 0, and only a zero fade deactivates it.
            if (active)
            {
                logo.SetActive(active);
                if (fadeTime > 0)
                {
                    StartCoroutine(Fade(fadeTime, logo.GetComponentInChildren<Image>(), false));
                }
            }
            else if (fadeTime > 0)
            {
                StartCoroutine(Fade(fadeTime, logo.GetComponentInChildren<Image>()));
            }
            else
            {
                logo.SetActive(active);
            }
        }

        IEnumerator FadeSequence(float beforeFadeTime, float fadeTime)
        {
            yield return new WaitForSeconds(beforeFadeTime);
            StartCoroutine(Fade(fadeTime, GetComponentInChildren<Image>()));
            yield return new WaitForSeconds(fadeTime);
        }

        IEnumerator Fade(float time, Image target, bool disappear = true)
        {
            for (float currentTime = 0; currentTime < time; currentTime += Time.deltaTime)
            {
                var c = target.color;
                // The ramp is linear: with time .5 and currentTime .25, a disappearing fade sets
                // alpha to .5.
                c.a = disappear ? 1 - currentTime / time : currentTime / time;
                target.color = c;
                yield return null;
            }
            // The loop stops before reaching exactly time, so the final alpha is snapped to 0 or
            // 1. A time of 0 skips the loop and snaps at once.
            var color = target.color;
            color.a = disappear ? 0 : 1;
            target.color = color;
        }
        
    }
}
