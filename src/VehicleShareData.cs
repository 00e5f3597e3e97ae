/*
 * Keeps a vehicle's driving input and lights in sync across the network. The owner writes steer
 * and throttle values from its local controller into owner-writable network variables. Other peers
 * copy those values into their own controllers, and a lights change turns every light object on or
 * off on all peers. Wheel scale is reset to one every frame on every peer.
 */
using UnityEngine;
using Unity.Mathematics;
using Unity.Netcode;
using Unity.Netcode.Components;
using System.Collections.Generic;

namespace SpaceCraft
{
    public class VehicleShareData : NetworkBehaviour
    {
        [SerializeField] private Transform _wheels;
        [SerializeField] private List<GameObject> _lightsGo;
        
        private EVP.VehicleController _controller;
        
        private NetworkVariable<float> _steerInput =
            new NetworkVariable<float>(0f, writePerm: NetworkVariableWritePermission.Owner);
        
        private NetworkVariable<float> _throttleInput =
            new NetworkVariable<float>(0f, writePerm: NetworkVariableWritePermission.Owner);
        
        /// <summary>
        /// Lights start on; only the owner may change this value.
        /// </summary>
        private NetworkVariable<bool> _lights =
            new NetworkVariable<bool>(true, writePerm: NetworkVariableWritePermission.Owner);

        public override void OnNetworkSpawn()
        {
            // The owner already drives its own controller, so only other peers take the synced
            // input.
            _steerInput.OnValueChanged += (prev, cur) =>
            {
                if (!IsOwner) _controller.steerInput = cur;
            };
            _throttleInput.OnValueChanged += (prev, cur) =>
            {
                if (!IsOwner) _controller.throttleInput = cur;
            };
            _lights.OnValueChanged += (prev, cur) =>
            {
                foreach (var l in _lightsGo)
                {
                    l.SetActive(cur);
                }
            };
            // Calls the handler once by hand so the lights match the current value at spawn. The
            // handler uses only the second argument.
            _lights.OnValueChanged(!_lights.Value, _lights.Value);
            // The controller is assigned after the handlers are added; they only read it when a
            // later change arrives.
            _controller = GetComponent<EVP.VehicleController>();
        }

        /// <summary>
        /// Calls from a peer that is not the owner do nothing.
        /// </summary>
        public void SwitchLights()
        {
            if (IsOwner) _lights.Value = !_lights.Value;
        }

        private void Update()
        {
            if (!IsOwner) return;
            // A value is written only when it differs by more than EPSILON, which avoids a network
            // write every frame for an unchanged input.
            if (math.abs(_controller.steerInput - _steerInput.Value) > math.EPSILON)
            {
                _steerInput.Value = _controller.steerInput;
            }
            if (math.abs(_controller.throttleInput - _throttleInput.Value) > math.EPSILON)
            {
                _throttleInput.Value = _controller.throttleInput;
            }
        }

        private void LateUpdate()
        {
            // Runs after Update every frame on every peer, setting the wheel container's local
            // scale back to one.
            _wheels.localScale = Vector3.one;
        }
    }
}
