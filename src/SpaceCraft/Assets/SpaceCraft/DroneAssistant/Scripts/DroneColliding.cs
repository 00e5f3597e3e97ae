/*
 * Turns a drone's collider on only while the drone is near the active player, under a shared cap
 * on how many drones may have one. While the collider overlaps other colliders, the drone is
 * tinted with a collision material. The static counter _dronesCloseToPlayer rises and falls as
 * colliders switch, and OnDestroyImpl gives back a slot held by a destroyed drone. IsUpdateReady
 * and PreUpdateComponents cache the player and its position before UpdateComponent runs for each
 * drone.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    public class DroneColliding : GlobalCoroutineUpdater<DroneColliding, LogisticManager>
    {
        /// <summary>
        /// StartStaticImpl adjusts both limits through Performances, so these values are only
        /// starting points.
        /// </summary>
        private static float _minDistanceToEnable = 100;
        private static int _maxDronesCloseToPlayerWithCollider = 25;

        private static int _dronesCloseToPlayer = 0;
        private List<Collider> _collidersEntered;
        private ReplaceAllMaterials _replaceMaterialComponent;


        private static Material _collidingMaterial;
        private Collider _droneCollider;

        private static GameObject _playerGameObject;
        private static Vector3 _playerPosition;

        protected override void StartImpl()
        {
            _collidersEntered = new List<Collider>();
            _replaceMaterialComponent = gameObject.AddComponent<ReplaceAllMaterials>();
            _droneCollider = GetComponent<Collider>();
            // Starts disabled; UpdateComponent decides each drone's state and takes a slot when it
            // enables the collider.
            _droneCollider.enabled = false;
        }

        protected override void StartStaticImpl()
        {
            _collidingMaterial = Managers.GetManager<VisualsResourcesHandler>().GetDroneOnCollisionMaterial();
            _minDistanceToEnable = Performances.ReduceFloatAccordingToLevel(_minDistanceToEnable, 20);
            _maxDronesCloseToPlayerWithCollider = Performances.ReduceIntAccordingToLevel(_maxDronesCloseToPlayerWithCollider,20);
            _dronesCloseToPlayer = 0;
        }
        
        protected override void OnDestroyImpl()
        {
            //We need to remove if we destroy a drone that had a collider enabled to avoid overflow of dronesCloseToPlayer count
            if (_droneCollider != null && _droneCollider.enabled)
            {
                _dronesCloseToPlayer--;
            }
        }

        protected override bool IsUpdateReady()
        {
            if (_playerGameObject == null && Managers.GetManager<PlayersManager>() != null && Managers.GetManager<PlayersManager>().GetActivePlayerController() != null)
            {
                _playerGameObject = Managers.GetManager<PlayersManager>().GetActivePlayerController().gameObject;
            }

            return _playerGameObject != null;
        }

        protected override void PreUpdateComponents()
        {
            _playerPosition = _playerGameObject.transform.position;
        }

        /// <summary>
        /// Near, disabled and under the cap: take a slot and enable. Near, but with the cap
        /// reached: stay disabled. For example, with a cap of 25 and 25 slots taken, a 26th nearby
        /// drone keeps its collider off. Leaving range with the collider on gives the slot back.
        /// </summary>
        protected override void UpdateComponent()
        {
            if (_droneCollider == null)
            {
                return;
            }
            
            var enable = Vector3.Distance(transform.position, _playerPosition) < _minDistanceToEnable;

            if (enable && !_droneCollider.enabled && _dronesCloseToPlayer < _maxDronesCloseToPlayerWithCollider)
            {
                _dronesCloseToPlayer++;
            }
            else if (enable && !_droneCollider.enabled)
            {
                enable = false;
            }

            if (!enable && _droneCollider.enabled)
            {
                _dronesCloseToPlayer--;
            }

            if (_dronesCloseToPlayer > _maxDronesCloseToPlayerWithCollider)
            {
                enable = false;
            }
            
            SetNewStatus(enable);
        }

        /// <summary>
        /// Disabling forgets the tracked overlaps and puts the original materials back, so a drone
        /// does not stay tinted with its collider off.
        /// </summary>
        void SetNewStatus(bool isEnabled)
        {
            if (!isEnabled)
            {
                _collidersEntered.Clear();
                if (_replaceMaterialComponent.GetMaterialsAreReplaced())
                {
                    _replaceMaterialComponent.ResetMaterialsToOriginal();
                }
            }

            _droneCollider.enabled = isEnabled;
        }

        /// <summary>
        /// Other drones are ignored, so drones crossing each other are not tinted. Each other
        /// collider is tracked once, and materials are swapped only on the first overlap.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            //Exclude trigger collider
            if (other.GetComponent<DroneColliding>() != null)
            {
                return;
            }

            if (!_collidersEntered.Contains(other))
            {
                _collidersEntered.Add(other);
            }

            if (!_replaceMaterialComponent.GetMaterialsAreReplaced())
            {
                _replaceMaterialComponent.SetMaterialOnAllChildren(_collidingMaterial);
            }
        }

        void OnTriggerExit(Collider other)
        {
            //Exclude trigger collider
            if (other.GetComponent<DroneColliding>() != null)
            {
                return;
            }
            
            // The tint is removed only when the last tracked collider has left.
            _collidersEntered.Remove(other);

            if (_collidersEntered.Count == 0 && _replaceMaterialComponent.GetMaterialsAreReplaced())
            {
                _replaceMaterialComponent.ResetMaterialsToOriginal();
            }
        }
    }
}
