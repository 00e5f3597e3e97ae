/*
 * Plays an intro video once per save, when the local player starts, and then hands over to
 * gameplay. The registered callback either sets up playback (pausing time, shrinking the main
 * camera's far plane, disabling all input but skip, choosing a clip by screen width) or, if the
 * save says the intro was played, destroys the parent object. PlayDelayed waits for preparation,
 * then plays and shows only the render-camera child named after the current planet. EndReached,
 * reached at the video's end or through SkipIntro, restores time and camera and starts
 * StartSequence and HUDFlicker, which fade the background out and flicker the HUD in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Video;

namespace SpaceCraft
{
    public class IntroVideoPlayer : MonoBehaviour
    {
        [SerializeField] private VideoClip _intro4K = default;
        [SerializeField] private VideoClip _intro1080p = default;
        [SerializeField] private VideoPlayer _player = default;
        [SerializeField] private GameObject _videoTexture = default;
        [SerializeField] private Image _background = default;
        [SerializeField] private CanvasGroup _hud = default;
        [SerializeField] private InputActionAsset _inputMap = default;
        [SerializeField] private InputActionReference _skipInput = default;
        [SerializeField] private Camera _renderCamera = default;
        [SerializeField] private GameObject _loadingCanvas = default;

        /// <summary>
        /// Stored before shrinking so EndReached can put the main camera's far plane back.
        /// </summary>
        private float _initialFarPlane;

        private void Start()
        {
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(()=> 
            {
                if (!Managers.GetManager<SavedDataHandler>().GetSavedDataPlayedIntro())
                {
                    _initialFarPlane = Camera.main.farClipPlane;
                    // With the far plane at 1 the main camera draws almost none of the world
                    // during the video; EndReached restores the stored value.
                    Camera.main.farClipPlane = 1f;
                    Time.timeScale = 0f;
                    _inputMap.Disable();
                    _skipInput.action.Enable();
                    // Only widths above 1920 use the 4K clip; a width of exactly 1920 gets the
                    // 1080p clip.
                    _player.clip = Screen.width > 1920 ? _intro4K : _intro1080p;
                    _player.Prepare();
                    _player.loopPointReached += EndReached;
                    StartCoroutine(PlayDelayed());
                    _skipInput.action.performed += SkipIntro;
                }
                else
                {
                    Destroy(gameObject.transform.parent.gameObject);
                }
            });
        }

        private void SkipIntro(InputAction.CallbackContext context)
        {
            // Unhooking the end event first keeps EndReached from running a second time when the
            // stopped video would otherwise signal its end.
            _player.loopPointReached -= EndReached;
            _player.Stop();
            EndReached(null);
        }

        private void EndReached(VideoPlayer vp)
        {
            _skipInput.action.performed -= SkipIntro;
            Camera.main.farClipPlane = _initialFarPlane;
            Time.timeScale = 1;
            StartCoroutine(StartSequence());
            StartCoroutine(HUDFlicker());
            // Both coroutines run on this object, so its parent is kept alive for 10 seconds:
            // StartSequence needs 1.5 + 5 = 6.5 s and HUDFlicker 5 + 0.05 + 0.1 + 0.05 + 0.25 +
            // 0.15 + 0.5 + 1 = 7.1 s.
            Destroy(gameObject.transform.parent.gameObject, 10f);
        }

        private IEnumerator PlayDelayed()
        {
            _hud.alpha = 0;
            // Realtime wait, because Time.timeScale is 0 while the intro plays and a scaled wait
            // would never finish.
            yield return new WaitForSecondsRealtime(0.5f);
            while (!_player.isPrepared)
            {
                yield return null;
            }
            _player.Play();
            _loadingCanvas.SetActive(false);
            _renderCamera.gameObject.SetActive(true);
            _background.transform.parent.gameObject.SetActive(false);
            string currentPlanetId = Managers.GetManager<SavedDataHandler>().GetSavedDataJsonableGameState().planetId;
            for (int i = 0; i < _renderCamera.transform.childCount; i++)
            {
                // Every child is toggled so that only the one whose name matches the save's planet
                // id exactly (ordinal compare) stays active.
                _renderCamera.transform.GetChild(i).gameObject.SetActive(string.CompareOrdinal(_renderCamera.transform.GetChild(i).name, currentPlanetId) == 0);
            }
        }

        private IEnumerator StartSequence()
        {
            yield return new WaitForSecondsRealtime(1.5f);
            _videoTexture.SetActive(false);
            _renderCamera.gameObject.SetActive(false);
            _background.transform.parent.gameObject.SetActive(true);
            float time = 5f;
            float currentTime = 0;
            while (currentTime < time)
            {
                Color color = _background.color;
                // Alpha falls linearly over 5 seconds; for example at 2.5 s it is 1 - 2.5 / 5 =
                // 0.5.
                color.a = 1f - currentTime / time;
                _background.color = color;
                yield return null;
                currentTime += Time.deltaTime;
                // Input comes back once more than a quarter of the fade has passed, 1.25 s here;
                // Enable is called again on each later frame.
                if (currentTime > time * 0.25f)
                {
                    _inputMap.Enable();
                }
            }
            _background.transform.parent.gameObject.SetActive(false);
            _loadingCanvas.SetActive(true);
        }

        private IEnumerator HUDFlicker()
        {
            _hud.alpha = 0f;
            yield return new WaitForSecondsRealtime(5f);
            Managers.GetManager<GlobalAudioHandler>().PlayUiOpen();
            _hud.alpha = 0.15f;
            yield return new WaitForSecondsRealtime(0.05f);
            _hud.alpha = 0f;
            yield return new WaitForSecondsRealtime(0.1f);
            Managers.GetManager<GlobalAudioHandler>().PlayUiOpen();
            _hud.alpha = 0.2f;
            yield return new WaitForSecondsRealtime(0.05f);
            _hud.alpha = 0f;
            yield return new WaitForSecondsRealtime(0.25f);
            Managers.GetManager<GlobalAudioHandler>().PlayUiOpen();
            _hud.alpha = 0.3f;
            yield return new WaitForSecondsRealtime(0.15f);
            _hud.alpha = 0f;
            yield return new WaitForSecondsRealtime(0.5f);
            Managers.GetManager<GlobalAudioHandler>().PlayUiOpen();
            float time = 1f;
            float currentTime = 0;
            while (currentTime < time)
            {
                _hud.alpha = currentTime / time;
                yield return null;
                currentTime += Time.deltaTime;
            }
        }
    }
}
