/*
 * Plays a configured emote on the local player when acted on, optionally placing the player at a
 * target. That target spot is locked through LockNetworkPlayerPosition, so a locked spot cannot be
 * used again. The lock is released in the emote's finish callback, and destroying the component
 * stops a running emote.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft
{
    public class ActionPlayEmote : Actionnable
    {
        [SerializeField] private int _emoteIndex;
        [SerializeField] private bool _loop = true;
        [SerializeField] private bool _hideUI = true;
        [SerializeField] private bool disableCameraCollisions = false;
        [SerializeField] private Transform _targetPosition;
        [SerializeField] private Collider[] _colliders;
        
        private bool _playingEmote;
        /// <summary>
        /// Static and shared by all instances, set on the first hover; OnAction depends on it being
        /// set.
        /// </summary>
        private static PlayerThirdPersonView _playerEmotes;

        private void InitIfNeeded()
        {
            if (_playerEmotes == null)
            {
                _playerEmotes = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerThirdPersonView();
            }
        }

        public override void OnAction()
        {
            // If the target spot is already locked, acting does nothing.
            if(_targetPosition != null && _targetPosition.TryGetComponent(out LockNetworkPlayerPosition lockNetworkPlayerPosition) && lockNetworkPlayerPosition.GetLockActive())
            {
                return;
            }
            // Set before the emote starts so OnDestroy knows to stop it; EmoteFinished clears it.
            _playingEmote = true;
            _playerEmotes.PlayEmote(_emoteIndex, _loop, _targetPosition, _colliders, 0f,0f,1f, true, disableCameraCollisions, false, _hideUI,false,EmoteFinished);

            if(_targetPosition!= null && _targetPosition.TryGetComponent(out LockNetworkPlayerPosition lockNetworkPlayerPosition2))
            {
                // The lock records the local player's client id and is released with 0 in
                // EmoteFinished.
                lockNetworkPlayerPosition2.SetPlayerLocked(true,Managers.GetManager<PlayersManager>().GetActivePlayerController().OwnerClientId);
            }

            // Clears the hover prompt so it does not stay on screen while the emote plays.
            CleanState();
        }

        public override void OnHover()
        {
            InitIfNeeded();

            GamepadConfig.Instance.SetGamepadHintButtonVisible("Use", true);
            if(!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText("UI_Use");
            }
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            CleanState();
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            // Stop emote when destroying

            CleanState();

            // Stops the emote only if it was started here and the scene is still loaded.
            if(_playingEmote)
            {
                Scene scene = gameObject.scene;
                if(scene.isLoaded)
                {
                    _playerEmotes.StopEmote();
                }
            }
        }

        private void CleanState()
        {
            if(_hovering)
            {
                _hudHandler.CleanCursorTextIfCode(string.Empty);
                if (GamepadConfig.Instance != null)
                {
                    GamepadConfig.Instance.SetGamepadHintButtonVisible("Use", false);
                }
                base.OnHoverOut();
            }
        }

        private void EmoteFinished()
        {
            if(_targetPosition != null && _targetPosition.TryGetComponent(out LockNetworkPlayerPosition lockNetworkPlayerPosition))
            {
                lockNetworkPlayerPosition.SetPlayerLocked(false,0);
            }
            _playingEmote = false;
        }
    }
}
