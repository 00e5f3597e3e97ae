/*
 * Keeps a drone model hovering above the terrain and bobbing up and down. Each update resets the
 * model onto its parent and lifts it to a cached terrain height when it is below that height. It
 * then adds an oscillating vertical offset. The terrain height is resampled only when the drone is
 * near the player and its parent has moved.
 */
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    public class DroneUpDown : GlobalCoroutineUpdater<DroneUpDown, LogisticManager>
    {
        public float updateDistanceFromPlayer = 30;

        private float _amplitudeSpeedModificator = 1;
        public float amplituedChangeSpeed;
        public float amplitude;

        public float heighFromFloor;

        private bool _goUp;
        private float _currentAmplitude;

        private Vector3 _referencePosition;

        private Vector3 _lastParentPosition;
        private static PlayerMainController _player;
        private static Vector3 _playerPosition;

        protected override void StartImpl()
        {
            // Raises the per-frame update count that the base updater uses for this component.
            _numUpdatesPerFrame = 100;
        }

        protected override bool IsUpdateReady()
        {
            if (_player == null)
            {
                _player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            }

            return _player != null;
        }

        protected override void PreUpdateComponents()
        {
            _playerPosition = _player.transform.position;
        }

        protected override void UpdateComponent()
        {
            // Starting from the parent on every update keeps the offsets from piling up.
            transform.localPosition = Vector3.zero;

            var currentPos = transform.position;
            // Terrain sampling is skipped for far drones and for drones that have not moved since
            // the last update.
            if (math.distancesq(currentPos, _playerPosition) < updateDistanceFromPlayer * updateDistanceFromPlayer &&
                math.distancesq(currentPos, _lastParentPosition) > math.EPSILON)
            {
                UpdateReferencePosition(currentPos);
            }

            _lastParentPosition = currentPos;

            if (_goUp)
            {
                _currentAmplitude += Time.deltaTime * amplituedChangeSpeed * _amplitudeSpeedModificator;
            }
            else
            {
                _currentAmplitude -= Time.deltaTime * amplituedChangeSpeed * _amplitudeSpeedModificator;
            }


            // A reference height of zero or below is treated as not set, so no lift is applied.
            if (_referencePosition.y > 0)
            {
                if (currentPos.y < _referencePosition.y)
                {
                    transform.position = new Vector3(currentPos.x, _referencePosition.y, currentPos.z);
                }
            }

            transform.localPosition += new Vector3(0, _currentAmplitude, 0);

            // The direction flips once the offset passes plus or minus amplitude; with amplitude
            // 0.5, the offset swings between just over 0.5 and just under -0.5.
            if (_currentAmplitude > amplitude)
            {
                _goUp = false;
            }
            else if (_currentAmplitude < amplitude * -1)
            {
                _goUp = true;
            }
        }

        private void UpdateReferencePosition(Vector3 position)
        {
            if (Terrain.activeTerrain != null)
            {
                var terrain = TerrainHelpers.GetClosestCurrentTerrain(position);
                _referencePosition = position;
                // SampleHeight is relative to the terrain, so the terrain's own y is added. For
                // example, a sample of 12, a terrain y of -5 and heighFromFloor 3 give 10.
                _referencePosition.y = terrain.SampleHeight(position) + terrain.GetPosition().y + heighFromFloor;
            }
        }
    }
}
