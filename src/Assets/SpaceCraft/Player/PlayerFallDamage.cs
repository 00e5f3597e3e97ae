/*
 * Applies fall damage when the player lands after a fast, long drop. Each grounded frame refreshes
 * the reference position. A hit is latched once vertical speed reaches PlayerMovable's maximum
 * fall velocity while the player is more than 25 units below that position. The latched hit is
 * applied on the next grounded frame.
 */
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(CharacterController))]
    [RequireComponent(typeof(PlayerMovable))]
    public class PlayerFallDamage : MonoBehaviour
    {
        public int fallDamage;
        CharacterController characterController;
        PlayerGaugesHandler playerGaugesHandler;
        PlayerView playerView;
        PlayerAudio playerAudio;
        PlayerMovable playerMovable;
        float maximumFallVelocity;
        float distanceMinForDamage = 25f;
        bool shouldBeHurt;
        Vector3 lastGroundedPlace;

        public void Start()
        {
            characterController = GetComponent<CharacterController>();
            playerGaugesHandler = GetComponent<PlayerGaugesHandler>();
            playerMovable = GetComponent<PlayerMovable>();
            playerView = GetComponent<PlayerView>();
            playerAudio = GetComponent<PlayerAudio>();
            // Read once at start, so later changes to the value in PlayerMovable are not picked
            // up.
            maximumFallVelocity = playerMovable.GetMaximumFallVelocity();
        }

        void Update()
        {
            if (characterController.isGrounded)
            {
                lastGroundedPlace = gameObject.transform.position;
            }
            // In fly mode, the reference point keeps following the player and any latched hit is
            // cleared.
            if (playerMovable.GetFlyMode())
            {
                ResetLastGroundPlace();
            }

            // Absolute value, so speed in either direction counts; the distance check still
            // requires the player to be below the reference point.
            float fallVelocity = Mathf.Abs(characterController.velocity.y);
            bool velocityThreshold = fallVelocity >= maximumFallVelocity;

            float playerFallDistance = lastGroundedPlace.y - gameObject.transform.position.y;
            bool distanceThreshold = playerFallDistance > distanceMinForDamage;

            // Example: grounded at y 100, now at y 70 and moving at maximum fall speed gives a
            // drop of 30, which is over 25, so the hit is latched.
            if (velocityThreshold && distanceThreshold)
            {
                shouldBeHurt = true;
            }

            if (shouldBeHurt && characterController.isGrounded)
            {
                // fallDamage is a fixed amount, negated here to reduce health.
                playerGaugesHandler.AddHealth(fallDamage * -1f);
                playerView.GetDamage(0.75f);
                playerAudio.PlayFallDamage();
                shouldBeHurt = false;
            }
        }

        public void ResetLastGroundPlace()
        {
            lastGroundedPlace = gameObject.transform.position;
            shouldBeHurt = false;
        }
    }
}
