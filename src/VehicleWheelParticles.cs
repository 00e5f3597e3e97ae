/*
 * Spawns short-lived dust particles where a vehicle's wheels touch terrain while it moves fast
 * enough. A coroutine started in Start wakes every 0.1 seconds, estimates speed from how far this
 * transform moved since the last check, and for each grounded wheel whose ray hit a terrain-layer
 * collider places a scaled particle at the hit point.
 */
using System.Collections;
using UnityEngine;
using EVP;
using Unity.Mathematics;

namespace SpaceCraft
{
    public class VehicleWheelParticles : MonoBehaviour
    {
        [SerializeField] private ParticleSystem _dustParticles;
        [SerializeField] private float _dustScale = 1f;
        /// <summary>
        /// Compared against distance moved per second, in world units.
        /// </summary>
        [SerializeField] private float _minAngularVelocity = 15f;
        private VehicleController _target;
        private Vector3 _lastPosition;
        private int _terrainLayer;

        private void Start()
        {
            _target = GetComponentInParent<VehicleController>();
            StartCoroutine(SpawnDustOnGround());
            _terrainLayer = LayerMask.NameToLayer(GameConfig.layerTerrainName);
        }

        private IEnumerator SpawnDustOnGround()
        {
            float delta = 0.1f;
            // One WaitForSeconds object is made once and reused each loop, not created on every
            // pass.
            var wait = new WaitForSeconds(delta);
            while (true)
            {
                var position = transform.position;
                // Speed is the distance moved divided by 0.1: moving 2 units in one step gives 20,
                // which is above the default of 15, so dust spawns. Taking abs before length does
                // not change the length.
                if (math.length(math.abs(_lastPosition - position))/delta > _minAngularVelocity)
                {
                    foreach (var wheel in _target.wheelData)
                    {
                        if (wheel.grounded && wheel.rayHit.collider != null &&
                            wheel.rayHit.collider.gameObject.layer == _terrainLayer)
                        {
                            Vector3 position2 = wheel.rayHit.point;
                            var particle = Instantiate(_dustParticles, position2, Quaternion.identity);
                            particle.transform.localScale = _dustScale * particle.transform.localScale;
                            // Each particle object is destroyed 2 seconds after it is created.
                            Destroy(particle.gameObject, 2f);
                        }
                    }
                }
                // Updated on every pass, fast or slow, so the next estimate covers only the most
                // recent step.
                _lastPosition = position;
                yield return wait;
            }
        }
    }
}
