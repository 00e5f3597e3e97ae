/*
 * Lets the player pet an object that has a PetProxy: OnAction plays the animation, sets an emote,
 * tells the proxy and starts a cooldown coroutine that clears the emote and later re-enables
 * petting. The hover hint is only shown while petting is possible and is restored if the cooldown
 * ends while the cursor is still on the object.
 */
using System.Collections;
using UnityEngine;


namespace SpaceCraft
{
    /// <summary>
    /// Class that trigger a pet for a pet object
    /// </summary>
    [RequireComponent(typeof(PetProxy))]
    public class ActionPet : Actionnable
    {

        //===============================  VARIABLES =======================
        static private PlayerAnimations _playerAnimations;
        static private PlayerShareState _playerShareState;
        /// <summary>
        /// Cleared by OnAction and set back by PetAgain three seconds later.
        /// </summary>
        private bool _petPossible = true;

        //===============================  METHODS =========================
        private void InitIfNeeded()
        {
            // Animations and shared state are taken from the active player once and kept in
            // statics used by all instances.
            if (_playerAnimations == null)
            {
                _playerAnimations = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetAnimations();
                _playerShareState = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerShareState();
            }
        }
        public override void OnAction()
        {
            if (_petPossible)
            {
                InitIfNeeded();
                // Hides the hover hint before the pet starts.
                CleanState();
                _playerAnimations.AnimatePet();
                StartCoroutine(PetAgain());
                GetComponent<PetProxy>().ActionPet();
                _playerShareState.SetEmote(9);
                _petPossible = false;

                AudioRandomSFX audioRandomSFX = GetComponentInChildren<AudioRandomSFX>();
                if (audioRandomSFX != null)
                {
                    audioRandomSFX.PlayRandom();
                }
                
            }
        }

        public override void OnHover()
        {
            InitIfNeeded();
            if (_petPossible)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Pet", true);
                if (!GamepadConfig.Instance.GetIsUsingController())
                {
                    _hudHandler.DisplayCursorText("UI_Pet", 0f, "");
                }
                
                base.OnHover();
            }
        }

        public override void OnHoverOut()
        {
            CleanState();
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            // Destroying the object stops the cooldown coroutine before it resets the emote, so a
            // pet interrupted this way resets it here.
            if (_hovering && !_petPossible)
            {
                _playerShareState.SetEmote(0);
            }
            CleanState();
        }

        private void CleanState()
        {
            // HUD text and hint are only cleared while hovered.
            if (_hovering)
            {
                _hudHandler.CleanCursorTextIfCode(string.Empty);
                if (GamepadConfig.Instance != null)
                {
                    GamepadConfig.Instance.SetGamepadHintButtonVisible("Pet", false);
                }
            }
        }

        private IEnumerator PetAgain()
        {
            // Timeline from OnAction: emote back to 0 at 0.5 s, petting allowed again at 3 s, then
            // the hint reappears if the cursor is still on the object.
            yield return new WaitForSeconds(0.5f);
            _playerShareState.SetEmote(0);
            yield return new WaitForSeconds(2.5f);
            _petPossible = true;
            if (_hovering)
            {
                OnHover();
            }
        }


    }
}
