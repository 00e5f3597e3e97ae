/*
 * On the server, hides a drone from remote players who are far from it and shows it again when
 * they come near. The hide distance shrinks as more drones are counted by the updater. It runs
 * from hideDistanceFromPlayerMax with no drones down to hideDistanceFromPlayerMin at
 * droneMaxNumberForVisibilityAdjustment drones or more.
 */
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class DroneNetworkVibility : GlobalCoroutineUpdater<DroneNetworkVibility, LogisticManager>
    {
        private static PlayersManager _playerManager;
        public float hideDistanceFromPlayerMin = 30;
        public float hideDistanceFromPlayerMax = 100;

        public int droneMaxNumberForVisibilityAdjustment = 100;

        protected override bool IsUpdateReady()
        {
            if (_playerManager == null)
            {
                _playerManager = Managers.GetManager<PlayersManager>();
            }

            return _playerManager != null;
        }

        protected override bool ShouldStopCoroutine()
        {
            // Stops the loop on clients, so only the server changes visibility.
            return NetworkManager.Singleton != null && !NetworkManager.Singleton.IsServer;
        }

        protected override void UpdateComponent()
        {
            // With one player, there is no remote player to hide the drone from.
            if (_playerManager.playersControllers.Count == 1)
            {
                return;
            }

            var networkObject = GetComponentInParent<NetworkObject>();
            if (!networkObject.IsSpawned)
            {
                return;
            }

            var currentPlayer = _playerManager.GetActivePlayerController();
            var poz = transform.position;

            // Example: min 30, max 100, a cap of 100 and 50 counted drones give 1 - 0.5 = 0.5, so
            // dist is 65.
            var dist = math.lerp(hideDistanceFromPlayerMin, hideDistanceFromPlayerMax,
                1 - math.min(_componentsCount / (float)droneMaxNumberForVisibilityAdjustment, 1));
            foreach (var playerController in _playerManager.playersControllers)
            {
                // The active player is skipped, along with missing or unspawned controllers.
                if (playerController == null || playerController == currentPlayer || !playerController.IsSpawned)
                {
                    continue;
                }

                // Comparing squared distances avoids a square root. Visibility is changed only
                // when it differs, so each player is hidden or shown once per crossing.
                if (math.distancesq(poz, playerController.transform.position) > dist * dist)
                {
                    if (networkObject.IsNetworkVisibleTo(playerController.OwnerClientId))
                    {
                        networkObject.NetworkHide(playerController.OwnerClientId);
                    }
                }
                else
                {
                    if (!networkObject.IsNetworkVisibleTo(playerController.OwnerClientId))
                    {
                        networkObject.NetworkShow(playerController.OwnerClientId);
                    }
                }
            }
        }
    }
}
