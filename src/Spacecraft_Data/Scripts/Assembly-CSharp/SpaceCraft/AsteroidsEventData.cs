/*
 * Asset holding one asteroid event's spawn settings plus runtime counters: AsteroidsHandler reads
 * them to pace and cap spawning, and Asteroid decrements the live count on impact. Because the
 * counters live on the asset, every handler and asteroid linked to the same asset shares them.
 */
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "AsteroidEventData", menuName = "Planet Crafter/AsteroidEventData", order = 0)]
    public class AsteroidEventData : ScriptableObject
    {
        public GameObject asteroidGameObject;

        /// <summary>
        /// Spawn interval in seconds, compared against Time.time by the handler.
        /// </summary>
        [Range(0.1f, 10)]
        public float spawnOneEvery;
        public int maxAsteroidsSimultaneous;

        [Tooltip("0 = no limit")]
        public int maxAsteroidsTotal;
        public int distanceFromPlayer;

        // runtime values 
        private int currentExistingAsteroids;
        private int totalSpawnedAsteroids;
        private float lastTimeSentOne;

        public void ChangeExistingAsteroidsCount(int _change)
        {
            currentExistingAsteroids += _change;
        }
        public int GetExistingAsteroidsCount()
        {
            return currentExistingAsteroids;
        }

        public void ChangeTotalAsteroidsCount(int _change)
        {
            totalSpawnedAsteroids += _change;
        }
        public int GetTotalAsteroidsCount()
        {
            return totalSpawnedAsteroids;
        }

        public int GetMaxAsteroidsSimultaneous()
        {
            return maxAsteroidsSimultaneous;
        }

        public int GetMaxAsteroidsTotal()
        {
            // Zero means no limit and is reported as 999999999, so the handler's >= check does not
            // trip in practice.
            if (maxAsteroidsTotal != 0)
            {
                return maxAsteroidsTotal;
            }

            return 999999999;
        }

        public void SetLastTimeSentOne(float _lastTimeSentOne)
        {
            lastTimeSentOne = _lastTimeSentOne;
        }
        public float GetLastTimeSentOne()
        {
            return lastTimeSentOne;
        }
    }
}
