/*
 * Each method sets one animator parameter by name: booleans for the jetpack, the tool and
 * swimming, an integer for the emote, and a trigger for jumps. Every call does nothing when no
 * animator was found.
 */
using UnityEngine;

namespace SpaceCraft
{
    // Drives the animator of the player's body (as other players see it) from the shared player state.
    public class PlayerUpdateAnimator : MonoBehaviour
    {
        [SerializeField] private Animator _animator;

        /// <summary>
        /// An animator set in the inspector is kept; otherwise the first one on this object or its
        /// children is used.
        /// </summary>
        private void Awake()
        {
            if (_animator == null)
            {
                _animator = GetComponentInChildren<Animator>();
            }
        }

        public void StartJetpack() { SetBool("Jetpack", true); }
        public void StopJetpack() { SetBool("Jetpack", false); }
        public void StartUsingTool() { SetBool("UseTool", true); }
        public void StopUsingTool() { SetBool("UseTool", false); }
        public void StartSwimming() { SetBool("Swimming", true); }
        public void StopSwimming() { SetBool("Swimming", false); }

        public void SetEmote(short emote)
        {
            if (_animator != null)
            {
                _animator.SetInteger("Emote", emote);
            }
        }

        /// <summary>
        /// A trigger stays set until a transition uses it, so one call starts one jump.
        /// </summary>
        public void OnJump()
        {
            if (_animator != null)
            {
                _animator.SetTrigger("Jump");
            }
        }

        private void SetBool(string parameter, bool value)
        {
            if (_animator != null)
            {
                _animator.SetBool(parameter, value);
            }
        }
    }
}
