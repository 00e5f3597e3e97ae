/*
 * Shares a player's visible actions (jumping, jetpack, mining, building, deconstructing and
 * emotes) with other clients so they can replay the animation, particles and sound. Jetpack and
 * emote are owner-written network variables that every peer reacts to through change callbacks.
 * Jump, mining and construction go as server RPCs that the server relays as client RPCs to every
 * client except the sender. The owner plays its own effects locally, so the relays leave it out.
 * OnNetworkSpawn caches the components that the later callbacks and client RPCs use.
 */
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class PlayerShareState : NetworkBehaviour
    {
        private CharacterController _characterController;

        private PlayerUpdateAnimator _playerUpdateAnimator;

        private PlayerParticles _playerParticles;

        private PlayerAudio _playerAudio;

        /// <summary>
        /// Only the owner may write this, and every peer reads it. The change callback set up in
        /// OnNetworkSpawn turns the value into animator, particle and audio state.
        /// </summary>
        private NetworkVariable<bool> _jetpacking = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
        /// <summary>
        /// Stored as a short. SetEmote narrows its int argument to fit.
        /// </summary>
        private NetworkVariable<short> _emote = new NetworkVariable<short>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);

        /// <summary>
        /// Passed to NetworkUtils when relaying jump, mining start, construct and deconstruct.
        /// StopMiningServerRpc does not pass it.
        /// </summary>
        [SerializeField]
        private float _broadcastRange = 50f;

        /// <summary>
        /// Latch that stops a held jump input from sending a new jump RPC every frame. It is
        /// cleared in InputOnJump when input is released or the controller is grounded.
        /// </summary>
        private bool _jumping;
        /// <summary>
        /// Set only by StartMiningClientRpc, so StopMiningClientRpc acts only on peers that
        /// actually started the mining effect.
        /// </summary>
        private bool _mining;

        public override void OnNetworkSpawn()
        {

            _characterController = GetComponent<CharacterController>();
            _playerUpdateAnimator = GetComponentInChildren<PlayerUpdateAnimator>();
            _playerParticles = GetComponent<PlayerParticles>();
            // Without an animator in the children, neither callback is subscribed, so jetpack and
            // emote changes have no visible effect on this instance.
            if (_playerUpdateAnimator != null)
            {
                if (!IsOwner)
                {
                    // Remote copies get fully 3D sound (spatialBlend 1) at full volume, so mining,
                    // building and footstep sounds fade with distance from the listener.
                    _playerAudio = GetComponent<PlayerAudio>();
                    _playerAudio.soundContainerRecolt.spatialBlend = 1;
                    _playerAudio.soundContainerRecolt.volume = 1;
                    _playerAudio.soundContainerConstruction.spatialBlend = 1;
                    _playerAudio.soundContainerConstruction.volume = 1;
                    _playerAudio.soundContainerFootsteps.spatialBlend = 1;
                    _playerAudio.soundContainerFootsteps.volume = 1;
                }

                _jetpacking.OnValueChanged += (bool previous, bool current) =>
                {
                    if (current)
                    {
                        _playerUpdateAnimator.StartJetpack();
                        if (!IsOwner)
                        {
                            _playerParticles.SetGroundDustStatus(true);
                            _playerAudio.SetJetpacking(true);
                        }
                    }
                    else
                    {
                        _playerUpdateAnimator.StopJetpack();
                        if (!IsOwner)
                        {
                            _playerParticles.SetGroundDustStatus(false);
                            _playerAudio.SetJetpacking(false);
                        }
                    }
                    _playerParticles.SetJetpackStatus(current);
                };
                // Runs the handler once with the current value, so a peer that spawns this player
                // while it is already jetpacking starts the effect at once.
                _jetpacking.OnValueChanged(!_jetpacking.Value, _jetpacking.Value);

                if (!IsOwner)
                {
                    _emote.OnValueChanged += (short previous, short current) =>
                    {
                        _playerUpdateAnimator.SetEmote(current);
                    };
                    // Applies an emote that was already set before this peer spawned the player.
                    _emote.OnValueChanged(0, _emote.Value);
                }
            }
        }

        public void InputOnJump(float value)
        {
            if (_characterController != null)
            {
                if (_jumping)
                {
                    // An input value below this tiny threshold counts as released.
                    if (value < 1.1920929e-07f || _characterController.isGrounded)
                    {
                        _jumping = false;
                    }
                }
                // A jump needs ground contact, a pressed input, a clear latch and permission to
                // move from PlayerCanAct.
                if (_characterController.isGrounded && value > 1.1920929e-07f && !_jumping && GetComponent<PlayerCanAct>().GetCanMove())
                {
                    // The owner animates locally right after this call. The relay skips the
                    // sender, so the jump is not played twice.
                    InputOnJumpServerRpc();
                    _jumping = true;
                    if (_playerUpdateAnimator != null)
                    {
                        _playerUpdateAnimator.OnJump();
                    }
                }
            }
        }

        /// <summary>
        /// Default ServerRpc ownership rules apply, so only the owning client can send this.
        /// </summary>
        [ServerRpc]
        private void InputOnJumpServerRpc(ServerRpcParams serverRpcParams = default)
        {
            InputOnJumpClientRpc(NetworkUtils.GetAllButSenderClientParamsInRange(_broadcastRange, serverRpcParams));
        }

        [ClientRpc]
        private void InputOnJumpClientRpc(ClientRpcParams clientRpcParams = default)
        {
            if (_playerUpdateAnimator != null)
            {
                _playerUpdateAnimator.OnJump();
            }
        }

        /// <summary>
        /// Writes only when the state differs. Repeated calls while already jetpacking therefore
        /// leave the variable untouched.
        /// </summary>
        public void StartJetpack()
        {
            if (!_jetpacking.Value)
            {
                _jetpacking.Value = true;
            }
        }

        public void StopJetpack()
        {
            if (_jetpacking.Value)
            {
                _jetpacking.Value = false;
            }
        }

        /// <summary>
        /// Sends the world object's integer id rather than the GameObject. Receivers resolve it
        /// through WorldObjectsHandler. The target must carry WorldObjectAssociated.
        /// </summary>
        public void StartMining(GameObject target)
        {
            StartMiningServerRpc(target.GetComponent<WorldObjectAssociated>().GetWorldObject().GetId());
        }

        public void StopMining()
        {
            StopMiningServerRpc();
        }

        [ServerRpc]
        private void StartMiningServerRpc(int woId, ServerRpcParams serverRpcParams = default)
        {
            StartMiningClientRpc(woId, NetworkUtils.GetAllButSenderClientParamsInRange(_broadcastRange, serverRpcParams));
        }

        [ClientRpc]
        private void StartMiningClientRpc(int woId, ClientRpcParams clientRpcParams = default)
        {
            // If the receiver does not know the id or has no GameObject for it, nothing plays and
            // _mining stays false.
            var wo = WorldObjectsHandler.Instance.GetWorldObjectViaId(woId);
            if (wo != null && wo.GetGameObject() != null)
            {
                GetComponentInChildren<MultiToolMine>().StartMining(wo.GetGameObject(), true);
                _playerUpdateAnimator.StartUsingTool();
                _playerAudio.PlayRecolt(true, 0.5f);
                _mining = true;
            }
        }
        [ServerRpc]
        private void StopMiningServerRpc(ServerRpcParams serverRpcParams = default)
        {
            StopMiningClientRpc(NetworkUtils.GetAllButSenderClientParams(serverRpcParams, GetComponent<NetworkObject>()));
        }

        [ClientRpc]
        private void StopMiningClientRpc(ClientRpcParams clientRpcParams = default)
        {
            if (_mining)
            {
                GetComponentInChildren<MultiToolMine>().StopMining(true);
                _playerUpdateAnimator.StopUsingTool();
                _playerAudio.PlayRecolt(false);
                _mining = false;
            }
        }

        public void StartConstructing()
        {
            StartConstructingServerRpc();
        }
        /// <summary>
        /// Any client may call this, and delivery is unreliable, so a dropped message only loses a
        /// cosmetic effect on other clients.
        /// </summary>
        [ServerRpc(RequireOwnership = false, Delivery = RpcDelivery.Unreliable)]
        private void StartConstructingServerRpc(ServerRpcParams serverRpcParams = default)
        {
            StartConstructingClientRpc(NetworkUtils.GetAllButSenderClientParamsInRange(_broadcastRange, serverRpcParams));
        }

        [ClientRpc(Delivery = RpcDelivery.Unreliable)]
        private void StartConstructingClientRpc(ClientRpcParams clientRpcParams = default)
        {
            _playerAudio.PlayBuildGhost();
            _playerUpdateAnimator.StartUsingTool();
            // Ends the tool animation after 0.5 seconds, so each build plays a short pulse instead
            // of a held state.
            this.Invoke(nameof(StopUsingTool), 0.5f);
        }

        private void StopUsingTool()
        {
            _playerUpdateAnimator.StopUsingTool();
        }

        public void StartDeconstructing()
        {
            StartDeconstructingServerRpc();
        }
        [ServerRpc(RequireOwnership = false, Delivery = RpcDelivery.Unreliable)]
        private void StartDeconstructingServerRpc(ServerRpcParams serverRpcParams = default)
        {
            StartDeconstructingClientRpc(NetworkUtils.GetAllButSenderClientParamsInRange(_broadcastRange, serverRpcParams));
        }

        [ClientRpc(Delivery = RpcDelivery.Unreliable)]
        private void StartDeconstructingClientRpc(ClientRpcParams clientRpcParams = default)
        {
            _playerAudio.PlayDeconstruct();
            _playerUpdateAnimator.StartUsingTool();
            this.Invoke(nameof(StopUsingTool), 0.5f);
        }

        /// <summary>
        /// The int is narrowed to short. For example, 70000 wraps to 4464, which is what peers then
        /// receive.
        /// </summary>
        public void SetEmote(int emote)
        {
            _emote.Value = (short)emote;
        }

        public int GetEmote()
        {
            return _emote.Value;
        }
    }
}
