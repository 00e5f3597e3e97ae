/*
 * Sends the local player through a portal. Entering the trigger moves them into a temporary tunnel
 * prefab far from the world, and after _timeInTunnel seconds places them at the position set
 * earlier with SetTeleportPosition. During the trip, saving is locked, the listed inputs are
 * disabled and beacons are hidden; GoToFinalPosition reverses each of these. _enterPortal decides
 * whether the world instance is switched on when entering or switched off on arrival.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace SpaceCraft
{
    [RequireComponent(typeof(Collider))]
    public class MachinePortal : MonoBehaviour
    {
        /// <summary>
        /// Five seconds in builds; SetTeleportPosition shortens it to 0.5 s when running in the
        /// editor.
        /// </summary>
        private float _timeInTunnel = 5f;

        [Tooltip("The location of the player when going out of the portal")]
        public GameObject exitPosition;
        public InputActionReference[] inputsToDisableInTunnel;

        private Vector3 _positionToTeleport;
        private Quaternion _rotationToTeleport;
        private bool _enterPortal;

        /// <summary>
        /// Must be called before the player enters, because the trigger only uses the stored
        /// position and rotation.
        /// </summary>
        public void SetTeleportPosition(Vector3 position, Quaternion rotation, bool enterPortal)
        {
            _positionToTeleport = position;
            _rotationToTeleport = rotation;
            _enterPortal = enterPortal;
            if (Application.isEditor)
            {
                _timeInTunnel = 0.5f;
            }
        }
        
        private void OnTriggerEnter(Collider other)
        {
            var player = other.gameObject.GetComponent<PlayerMainController>();
            // Only the local player's own controller starts the trip; other players' colliders are
            // ignored.
            if (player == null || player != Managers.GetManager<PlayersManager>().GetActivePlayerController())
            {
                return;
            }

            GoInsidePortal();
        }

        private void GoInsidePortal()
        {
            var prefabPortal = Managers.GetManager<VisualsResourcesHandler>().GetPortalTunnelGameObject();

            var playerManager = Managers.GetManager<PlayersManager>();
            var player = playerManager.GetActivePlayerController();
            var go = Instantiate(prefabPortal, null);
            // The two-argument Vector3 sets z to 0, so the tunnel sits at (1000, 1000, 0).
            go.transform.position = new Vector3(1000f, 1000f);
            player.SetPlayerPlacement(go.transform.position, go.transform.rotation, true);

            // Matched by DecrementSaveLock in GoToFinalPosition after the same delay.
            Managers.GetManager<SavedDataHandler>().IncrementSaveLock();
            foreach (var input in inputsToDisableInTunnel)
            {
                input.action.Disable();
            }
            Invoke(nameof(GoToFinalPosition), _timeInTunnel);
            // The tunnel is destroyed after the same delay that triggers the final placement.
            Destroy(go, _timeInTunnel);
            MachineBeaconUpdater.HideBeacons = true;
            if(_enterPortal)
            {
                Managers.GetManager<WorldInstanceHandler>().SetWorldInstanceActive(true);
            }
        }

        private void GoToFinalPosition()
        {
            Managers.GetManager<SavedDataHandler>().DecrementSaveLock();
            foreach (var input in inputsToDisableInTunnel)
            {
                input.action.Enable();
            }
            Managers.GetManager<PlayersManager>().GetActivePlayerController().SetPlayerPlacement(_positionToTeleport, _rotationToTeleport, true);
            MachineBeaconUpdater.HideBeacons = false;
            // When leaving, the world instance is turned off only after arrival, while entering
            // turns it on before the tunnel wait.
            if(_enterPortal == false)
            {
                Managers.GetManager<WorldInstanceHandler>().SetWorldInstanceActive(false);
            }
        }

        public GameObject GetExitPosition()
        {
            return exitPosition;
        }
    }
}
