/*
 * Plays the game's ending for every connected player. Any client calls StartEndingSequence, and
 * the server relays it to all clients through a ClientRpc. Each client then seats its local player
 * on the platform, launches the rocket, shows the chosen ending's viewpoints and the logos, and
 * reloads the Intro scene. _sequenceStarted is checked on the server before relaying and again on
 * each client, so a second request is dropped once the ending runs. Two coroutines share the
 * player: PlayerFollowPlatform keeps it on the moving seat until ProcessEndingSequence stops it
 * after the launch wait.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Cinemachine;
using UnityEngine.InputSystem;
using Unity.Netcode;

namespace SpaceCraft
{
    public partial class MachineDeparturePlatform : NetworkBehaviour
    {
        /// <summary>
        /// Seconds each ending viewpoint stays shown, counted after the 1.5 s wait that follows its
        /// fade.
        /// </summary>
        [SerializeField] private float _povsTime = 10f;
        /// <summary>
        /// Seconds the game logo stays on screen, and then again the studio logo.
        /// </summary>
        [SerializeField] private float _finalLogosTime = 5f;
        [SerializeField] private InputActionAsset _inputMap;
        [SerializeField] private Transform _sitTransform;
        [SerializeField] private GameObject _toActivateRoot;
        [SerializeField] private GameObject _exteriorView;
        [SerializeField] private MachineRocket _rocket;
        /// <summary>
        /// Indexed by (int)EndingType, so the order must match the enum; each entry names a child
        /// of World/EndingData that holds that ending's viewpoints.
        /// </summary>
        [SerializeField] private List<string> _idOfFinalGameObjects = new List<string>();
        /// <summary>
        /// Also indexed by (int)EndingType; a list shorter than the enum throws an out-of-range
        /// error when a later ending plays.
        /// </summary>
        [SerializeField] private List<MusicData> _finalMusics = new List<MusicData>();
        /// <summary>
        /// Disabled as the launch starts; the array is iterated without a null check, so it must be
        /// assigned.
        /// </summary>
        [SerializeField] private Collider[] _collidersToRemove = null;
        /// <summary>
        /// Kept so ProcessEndingSequence can stop the follow coroutine after the launch wait.
        /// </summary>
        private Coroutine _playerFollow;
        /// <summary>
        /// Set on the first client RPC and never reset here, so each instance plays the ending once
        /// per scene load.
        /// </summary>
        private bool _sequenceStarted;

        /// <summary>
        /// The numeric value selects the entry in _finalMusics and _idOfFinalGameObjects; for
        /// example, Wardens is 2 and picks the third entry of each.
        /// </summary>
        public enum EndingType { Sentinel, Riley, Wardens, HumbleSentinel, HumbleStarform, HumbleSolo }

        /// <summary>
        /// For the client to start
        /// </summary>
        /// <param name="endingType"></param>
        public void StartEndingSequence(EndingType endingType)
        {
            // Goes through the server so that every client, the caller included, receives the
            // start.
            StartEndingSequenceServerRpc(endingType);
        }

        /// <summary>
        /// RequireOwnership = false lets any client request the ending, not only the owner of this
        /// object.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void StartEndingSequenceServerRpc(EndingType endingType)
        {
            // The flag is set only in the client handler, so this drops requests once the server's
            // own instance has started; clients check again.
            if (!_sequenceStarted) StartEndingSequenceClientRpc(endingType);
        }

        [ClientRpc]
        private void StartEndingSequenceClientRpc(EndingType endingType)
        {
            if (_sequenceStarted) return;
            _sequenceStarted = true;
            // Closing windows and disabling the whole input map keeps the player from acting or
            // opening menus during the cutscene.
            Managers.GetManager<WindowsHandler>().CloseAllWindows();
            if (_inputMap != null) _inputMap.Disable();
            if (_toActivateRoot != null) _toActivateRoot.SetActive(true);
            var player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            // The CharacterController is turned off so that the direct transform writes here and
            // in PlayerFollowPlatform are not undone by the controller.
            player.GetComponent<CharacterController>().enabled = false;
            player.transform.SetPositionAndRotation(_sitTransform.position, _sitTransform.rotation);
            // Started after the player is placed on the seat, because the coroutine records the
            // current player position as the base of its offset.
            _playerFollow = StartCoroutine(PlayerFollowPlatform());
            StartCoroutine(ProcessEndingSequence(endingType));
        }

        private IEnumerator ProcessEndingSequence(EndingType endingType)
        {
            yield return new WaitForSeconds(0.5f);
            Managers.GetManager<MusicsHandler>().PlayMusicTrack(_finalMusics[(int)endingType], 0f, 60f);
            BlackScreen.Instance.AppearAndFade(0.75f, 1f);
            // Needs a CinemachineImpulseSource on this same object, since GetComponent is used
            // without a check.
            GetComponent<CinemachineImpulseSource>().GenerateImpulse();
            _exteriorView.SetActive(true);
            foreach (var collider in _collidersToRemove)
            {
                collider.enabled = false;
            }

            yield return new WaitForSeconds(0.1f);

            _rocket.Ignite(false);

            // The rocket flight runs for 25 s before the follow stops, and the player stays
            // wherever the seat carried it.
            yield return new WaitForSeconds(25f);

            StopCoroutine(_playerFollow);
            _rocket.gameObject.SetActive(false);
            // If no object is found under this path, the viewpoint loop is skipped and the logos
            // come straight after the launch.
            var endingPOVs = GameObject.Find("World/EndingData/" + _idOfFinalGameObjects[(int)endingType]);
            var player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            if(endingPOVs != null)
            {
                // Re-enabled only on this branch, so when there are no viewpoints the controller
                // stays disabled until the scene changes.
                player.GetComponent<CharacterController>().enabled = true;
                // Each child is one viewpoint, shown in order: the previous child is hidden, the
                // current one is activated, and the player is placed 10 m behind it along its
                // forward axis.
                for (int i = 0; i < endingPOVs.transform.childCount; i++)
                {
                    BlackScreen.Instance.AppearAndFade(2f, 2f);
                    if (i > 0)
                    {
                        endingPOVs.transform.GetChild(i - 1).gameObject.SetActive(false);
                    }
                    var t = endingPOVs.transform.GetChild(i);
                    t.gameObject.SetActive(true);
                    player.transform.position = t.transform.position - t.transform.forward * 10f;
                    // Pushes the manual position change to the physics scene at once, so colliders
                    // match the new spot.
                    Physics.SyncTransforms();
                    yield return new WaitForSeconds(1.5f);
                    // The ending text is optional; a viewpoint without a LocalizedText shows only
                    // the scene.
                    var locTxt = t.GetComponentInChildren<LocalizedText>();
                    if(locTxt != null)
                        BlackScreen.Instance.DisplayEndingText(true, Localization.GetLocalizedString(locTxt.textId));
                    yield return new WaitForSeconds(_povsTime);
                    BlackScreen.Instance.DisplayEndingText(false, null);
                }
            }

            // The closing sequence is: game logo for _finalLogosTime, a 1 s gap, studio logo for
            // _finalLogosTime, then 2 s before Intro loads. With the defaults that is 5 + 1 + 5 +
            // 2 = 13 s.
            BlackScreen.Instance.AppearAndFade(0f, 0f);
            BlackScreen.Instance.DisplayLogoGame(true, 0f);
            yield return new WaitForSeconds(_finalLogosTime);
            BlackScreen.Instance.DisplayLogoGame(false, 0.5f);
            yield return new WaitForSeconds(1f);
            BlackScreen.Instance.DisplayLogoStudio(true, 0.5f);
            yield return new WaitForSeconds(_finalLogosTime);
            BlackScreen.Instance.DisplayLogoStudio(false, 0.5f);

            CursorStateManager.SetLockCursorStatus(false);

            yield return new WaitForSeconds(2f);
            // Loading Intro replaces this scene, which ends this coroutine along with this object.
            SceneManager.LoadScene("Intro");
        }

        /// <summary>
        /// Keeps the player at a fixed offset from the seat. Each frame it adds the seat's movement
        /// since start to the player's start position, so if the seat has risen 3 m, the player has
        /// risen 3 m. It loops until stopped through _playerFollow.
        /// </summary>
        private IEnumerator PlayerFollowPlatform()
        {
            var player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            Vector3 initialPlatformPosition = _sitTransform.position;
            Vector3 initialPlayerPosition = player.transform.position;
            while (true)
            {
                // Yields first, so the first write happens one frame after the initial placement.
                yield return null;
                player.transform.position = initialPlayerPosition + (_sitTransform.position - initialPlatformPosition);
            }
        }
    }
}
