/*
 * Moves the player's CharacterController each frame from input values that the InputOn* methods
 * store. It handles walking, running, flying, swimming, jumping, and a jetpack that engages only
 * on a second press of jump while airborne. Start caches sibling components and the auto-run
 * option, and Update fetches the PlayersManager once it exists before calling
 * UpdatePlayerMovement. That method builds a horizontal move from the last move axis, plus a
 * vertical speed m_Fall where positive means downward; m_Fall grows by PlayerWeight times gravity
 * and is capped. m_Grounded is read back from the controller after each Move and drives the next
 * frame's jump and jetpack logic.
 */
using System;
using UnityEngine;
using GameOptionsUtility;
using static SpaceCraft.DataConfig;
using static UnityEngine.InputSystem.InputSettings;

namespace SpaceCraft
{
    [RequireComponent(typeof(CharacterController))]
    public class PlayerMovable : MonoBehaviour
    {
        [Header("Metrics")] 
        [Range(1.0f, 2.5f)]
        public float PlayerHeight;
        [Range(0.35f, 2f)]
        public float PlayerRadius;
        public float PlayerWeight;

        [Header("Movement")] 
        public bool flyMode = false;
        public bool isSwimming = false;
        [Range(0.0f, 12.50f)]
        public float MoveSpeed;
        public float RunSpeed;
        public float MaximumFallVelocity;

        [Header("Jump")] 
        public bool EnableJump = true;
        public float JumpImpulse;
        /// <summary>
        /// Starts true so the first frame is treated as grounded; later frames copy
        /// CharacterController.isGrounded after the move.
        /// </summary>
        private bool m_Grounded = true;

        private CharacterController m_Controller;
        /// <summary>
        /// Vertical speed in units per second, positive downward: a jump sets it negative, gravity
        /// adds to it, and it is capped by the frame's maximum fall velocity.
        /// </summary>
        private float m_Fall;

        private float jumpActionValue = 0;
        private float runActionValue = 0;
        private Vector2 lastMoveAxis = Vector2.zero;

        private PlayerCanAct playerCanAct;
        private PlayerAudio playerAudio;
        private PlayerGroundRelation playerGroundRelation;
        private PlayerParticles playerParticles;
        private PlayerFallDamage playerFallDamage;
        private PlayerEffects playerEffects;
        private PlayerShareState playerShareState;
        private PlayersManager _playersManager;

        private float moveSpeedChangePercentage;
        private bool autoRun = false;
        private float lastRunValue = 0;
        private float jetpackFactor = 0;
        /// <summary>
        /// Jetpack stage: 0 means jump not yet held in the air, 1 means jump was held after leaving
        /// the ground, and 2 means jump was released once in the air, so the next press fires the
        /// jetpack.
        /// </summary>
        private int jumpStatusInAir = 0;
        private bool isInNoFlyZone = false;
        /// <summary>
        /// Grows by one per second while the jetpack is more than 20 units above ground, raising
        /// the sink speed so the player is pulled back down.
        /// </summary>
        private float tooFarFromGroundCorrection = 0;

        private bool previousSwimmingStatus = false;

        public void Start()
        {
            m_Controller = GetComponent<CharacterController>();
            playerCanAct = GetComponent<PlayerCanAct>();
            playerAudio = GetComponent<PlayerAudio>();
            playerGroundRelation = GetComponent<PlayerGroundRelation>();
            playerParticles = GetComponent<PlayerParticles>();
            playerFallDamage = GetComponent<PlayerFallDamage>();
            playerEffects = GetComponent<PlayerEffects>();
            playerShareState = GetComponent<PlayerShareState>();

            SetAutoRun(GameOptionsUtility.GameOption.Get<GameOptionsUtility.ControlOption>().autoRun);
        }

        public void Update()
        {
            if(_playersManager == null)
            {
                _playersManager = Managers.GetManager<PlayersManager>();
            }
            UpdatePlayerMovement();
        }

        public void OnValidate()
        {   
            // The capsule is made taller by the radius and centred at half its height, so its
            // bottom stays at the transform's origin; for example, height 1.8 and radius 0.4 give
            // height 2.2 and centre y 1.1.
            float height = PlayerHeight + PlayerRadius;

            CharacterController m_Controller = GetComponent<CharacterController>();
            Vector3 center = new Vector3(0, height/2, 0);

            if (m_Controller.center != center)
            {m_Controller.center = center;}

            if(m_Controller.height != height)
            {m_Controller.height = height;}

            if(m_Controller.radius != PlayerRadius)
            {m_Controller.radius = PlayerRadius;}
        }

        public void UpdatePlayerMovement()
        {
            if(!playerCanAct.GetCanMoveAfterStart() || !m_Controller.enabled)
            {return;}

            // With a single player controller, movement stops entirely. Otherwise, or before the
            // manager is found, the frame continues with move and jump input cleared, so gravity
            // still applies.
            if(!playerCanAct.GetCanMove() )
            {
                if(_playersManager != null && _playersManager.playersControllers.Count == 1)
                {
                    SetJetpackEnabled(false);
                    return;
                }

                lastMoveAxis = Vector2.zero;
                jumpActionValue = 0;
            }

            Vector3 moveDir = transform.forward;

            bool jumpEnabled = EnableJump;
            float _runSpeed = RunSpeed;
            float lastMaximumFallVelocity = MaximumFallVelocity;

            if(playerEffects.GetActiveFirstEffectOfType(EffectOnPlayerType.IncreaseSpeed) != null)
            {
                // For example, RunSpeed 10 becomes 15 here, and a moveSpeedChangePercentage of 20
                // then gives 18 further down.
                _runSpeed *= 1.5f;
            }


            if (flyMode) 
            {  
                jumpEnabled = false;
                // Fly mode ignores gravity: m_Fall is zeroed and never applied below, and movement
                // follows the camera's facing, including its pitch.
                _runSpeed = 250;
                m_Fall = 0;
                moveDir = Camera.main.transform.forward;
            }

            if(isSwimming)
            {
                jumpEnabled = false;
                m_Fall = 0;
                moveDir = Camera.main.transform.forward;
                // Swimming keeps the fall-damage start point refreshed, so leaving water does not
                // count the time in water as a fall.
                playerFallDamage.ResetLastGroundPlace();
            }

            if (m_Grounded) 
            {
                if (jumpEnabled && jumpActionValue > 0.0f)
                {
                    // A negative m_Fall moves the player upward, because m_Fall is applied along
                    // -Vector3.up.
                    m_Fall = -JumpImpulse;
                }

                jumpStatusInAir = 0;
            }
            else
            {
                if(jumpActionValue > 0f && jetpackFactor > 0 && !isSwimming && !isInNoFlyZone)
                {
                    // Entering stage 1 requires jump to still be held in the air with a jetpack
                    // available; walking off a ledge without jump held leaves the stage at 0 until
                    // jump is pressed.
                    if(jumpStatusInAir == 0)
                    {
                        jumpStatusInAir = 1;
                    }

                    if(jumpStatusInAir == 2)
                    {
                        // The jetpack multiplies the run speed, steers along the camera, and
                        // forces running; runActionValue stays 1 until the next run input changes
                        // it.
                        _runSpeed *= jetpackFactor;
                        moveDir = Camera.main.transform.forward;
                        runActionValue = 1;
                        SetJetpackEnabled(true);

                        float groundDistance = playerGroundRelation.GetGroundDistance();
                        if(groundDistance > 20)
                        {
                            tooFarFromGroundCorrection += 1 * Time.deltaTime;
                        }
                        else
                        {
                            tooFarFromGroundCorrection = 0;
                        }
                        
                        // The vertical speed is -5 (rising) at the ground and 18 plus the
                        // correction (sinking) at 20 units or more, and it crosses zero near 4.35
                        // units, where the player hovers. At 10 units, for example, the
                        // interpolation factor is 0.5 and m_Fall is 6.5.
                        m_Fall =  Mathf.Lerp(-5, 18 + tooFarFromGroundCorrection, Mathf.InverseLerp(0, 20, groundDistance));
                        // Using the jetpack value as this frame's cap removes the gravity added
                        // below, so m_Fall stays exactly at the interpolated value.
                        lastMaximumFallVelocity = m_Fall;
                        playerFallDamage.ResetLastGroundPlace();
                    }

                }

                // Releasing jump after stage 1 arms the jetpack, so holding jump straight through
                // a ground jump never fires it.
                if(jumpStatusInAir == 1 && jumpActionValue == 0)
                {
                    jumpStatusInAir = 2;
                }
            }

            // Runs every frame outside an active jetpack burst, so the dust, audio and shared
            // state are switched off repeatedly while not jetpacking.
            if(jumpStatusInAir != 2 || jumpActionValue == 0)
            {
                SetJetpackEnabled(false);
            }

            float runSpeed = _runSpeed + (_runSpeed * moveSpeedChangePercentage / 100f);

            float moveSpeed = runActionValue > 0.0f ? runSpeed : MoveSpeed;

            Vector3 move = (moveDir * lastMoveAxis.y +  transform.right * lastMoveAxis.x) * moveSpeed;

            m_Fall += PlayerWeight * 9.80665f * Time.deltaTime;
            m_Fall = Mathf.Min(m_Fall, lastMaximumFallVelocity);

            if (!flyMode)
            {
                move += m_Fall * -Vector3.up;
            }

            // m_Fall was zeroed above, so it holds only this frame's gravity step; subtracting it
            // once and adding it six times leaves a net upward speed of five times that step while
            // jump is held.
            if(isSwimming && jumpActionValue > 0)
            {
                move +=  m_Fall * Vector3.up * 6;
            }

            // Indicate the velocity of the player for the movement system
            m_Controller.Move(move * Time.deltaTime);

            m_Grounded = m_Controller.isGrounded;
        }

        /// <summary>
        /// Keeps ground dust, jetpack audio and the shared jetpack state switched together.
        /// </summary>
        private void SetJetpackEnabled(bool enabled)
        {
            playerParticles.SetGroundDustStatus(enabled);
            playerAudio.SetJetpacking(enabled);

            if(enabled)
            {
                playerShareState.StartJetpack();
            }
            else
            {
                playerShareState.StopJetpack();
            }
        }

        public void SetMoveSpeed(float value)
        {
            MoveSpeed = value;
        }

        public void SetMoveSpeedChangePercentage(float _moveSpeedChange)
        {
            moveSpeedChangePercentage = _moveSpeedChange;
        }
        
        public void SetJetpackFactor(float _jetPackFactor)
        {
            jetpackFactor = _jetPackFactor;
        }

        public void SetIsInNoFlyZone(bool _isInNoFlyZone)
        {
            isInNoFlyZone = _isInNoFlyZone;
        }

        public void InputOnMove(Vector2 value)
        {
            lastMoveAxis = value;
        }

        public void InputOnJump(float value)
        {
            jumpActionValue = value;
        }

        /// <summary>
        /// With auto-run off, the run value follows the input. With auto-run on, each change of the
        /// input to 1 flips running, so the inputs 0, 1, 1, 0, 1 toggle it twice.
        /// </summary>
        public void InputOnRun(float value)
        {
            if(!autoRun)
            {
                runActionValue = value;
            }
            else
            {
                if(value == 1f && value != lastRunValue)
                {
                    runActionValue = runActionValue == 0f ? 1 : 0;
                }

                lastRunValue = value;
            }
        }

        public void InputOnUnstuck()
        {
            if(!playerCanAct.GetCanMove())
                {return;}
            m_Fall = 0;
            // Clearing m_Fall first stops the accumulated fall speed from carrying over after the
            // player is lifted 2.5 units.
            GetComponent<PlayerMainController>().SetPlayerPlacement(transform.position + Vector3.up*2.5f, transform.rotation, false);
        }

        public void IsSwimming(bool _isSwimming)
        {
            // Each reported change queues one toggle that applies 0.3 seconds later. The stored
            // flag is flipped, not set, so it tracks the reported state only if the queued toggles
            // stay in step with the reports.
            if(_isSwimming != previousSwimmingStatus)
            {
                Invoke("ChangeSwimmingStatus", 0.3f);
            }
            previousSwimmingStatus = _isSwimming;
        }

        private void ChangeSwimmingStatus()
        {
            isSwimming = !isSwimming;
        }

        public void SetAutoRun(bool _autoRun)
        {
            autoRun = _autoRun;
        }

        /// <summary>
        /// Returns the configured cap, not the per-frame value the jetpack substitutes.
        /// </summary>
        public float GetMaximumFallVelocity()
        {
            return MaximumFallVelocity;
        }

        public void ToggleFlyMode()
        {
            if(!playerCanAct.GetCanMove())
                {return;}
            flyMode = !flyMode;
            string printed = flyMode ? "Fly mode ON" : "Fly mode OFF";
            Managers.GetManager<DisplayersHandler>().GetInformationsDisplayer().AddInformation(0.75f, printed, DataConfig.UiInformationsType.Tutorial, null);
        }

        public bool GetFlyMode()
        {
            return flyMode;
        }
        public void SetFlyMode(bool _canFly)
        {
            flyMode = _canFly;
        }

        public bool GetGrounded()
        {
            return m_Grounded;
        }
    }
}
