/*
 * Spawns asteroids near a reference position for each registered asteroid event.
 * InitAsteroidsHandler collects spawn boxes and authorized places from the scene's AsteroidZone
 * objects and starts a coroutine that spawns one asteroid per event whose interval has elapsed.
 * Each spawn respects the event's caps on live and total asteroids, appears in the spawn box
 * nearest the reference position, and faces a random point that must lie in an authorized place.
 * One seeded random generator drives the placement and is handed to each asteroid; removing the
 * last event resets it so a new seed can be accepted.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using Random = Unity.Mathematics.Random;

namespace SpaceCraft
{
    public class AsteroidsHandler : MonoBehaviour
    {
        private List<AsteroidEventData> allAsteroidsEvents = new List<AsteroidEventData>();

        private float spawnCheckEvery = 0.5f;

        private Random _random;
        public uint Seed
        {
            get => _random.state;
            // Only takes effect while the state is zero, meaning before the first seed or after
            // RemoveAsteroidEvent cleared it, so the sequence already in use is kept.
            set
            {
                if (_random.state == 0)
                {
                    _random = new Random{state = value};
                }
            }
        }
        
        public Vector3 ReferencePosition { get; set; }
        public ulong ReferenceClientId { get; set; }

        private List<Collider> spawnBoxes;
        private List<Collider> authorizedPlaces;

        public bool IsActive => allAsteroidsEvents.Count > 0;

        public void InitAsteroidsHandler()
        {
            spawnBoxes = new List<Collider>();
            authorizedPlaces = new List<Collider>();
            
            AsteroidZone[] asteroidZones = FindObjectsByType<AsteroidZone>(FindObjectsSortMode.None);

            foreach(AsteroidZone asteroidZone in asteroidZones)
            {
                if (asteroidZone.GetIsSpawnBox())
                {
                    spawnBoxes.Add(asteroidZone.GetComponent<Collider>());
                }
                
                if (asteroidZone.GetIsAuthorizedPlace())
                {
                    authorizedPlaces.Add(asteroidZone.GetComponent<Collider>());
                }
            }
            
            StartCoroutine(SpawningRoutine(spawnCheckEvery));
        }

        IEnumerator SpawningRoutine(float timeRepeat)
        {
            var wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                foreach (AsteroidEventData asteroidEvent in allAsteroidsEvents)
                {
                    // With spawnOneEvery 2 and a last spawn at 10, the next attempt happens once
                    // Time.time passes 12.
                    if(asteroidEvent.GetLastTimeSentOne() < (Time.time - asteroidEvent.spawnOneEvery))
                    {
                        // The timestamp is updated before SpawnAsteroid runs, so a capped or
                        // failed attempt still waits a full interval before the next try.
                        asteroidEvent.SetLastTimeSentOne(Time.time);

                        SpawnAsteroid(asteroidEvent);
                    }
                }

                // While any event exists the loop checks every frame, and the timeRepeat wait
                // applies only while idle.
                yield return allAsteroidsEvents.Count > 0 ? null : wait;
            }
        }

        public void AddAsteroidEvent(AsteroidEventData asteroidEvent)
        {
            if (asteroidEvent != null)
            {
                // Stamping the current time delays the event's first spawn by one full interval.
                asteroidEvent.SetLastTimeSentOne(Time.time);
                allAsteroidsEvents.Add(asteroidEvent);
            }
        }

        public void RemoveAsteroidEvent(AsteroidEventData asteroidEvent)
        {
            if(asteroidEvent != null && allAsteroidsEvents.Contains(asteroidEvent))
            {
                allAsteroidsEvents.Remove(asteroidEvent);
            }
            
            if (allAsteroidsEvents.Count == 0)
            {
                // Clearing the state lets the Seed setter accept a fresh seed for the next batch
                // of events.
                _random.state = 0;
            }
        }

        private void SpawnAsteroid(AsteroidEventData asteroidEvent)
        {
            if (asteroidEvent.GetExistingAsteroidsCount() >= asteroidEvent.GetMaxAsteroidsSimultaneous())
            {
                return;
            }

            if (asteroidEvent.GetTotalAsteroidsCount() >= asteroidEvent.GetMaxAsteroidsTotal())
            {
                return;
            }

            // find closest spawnbox from player
            Collider spawnBoxWithClosestDistance = spawnBoxes[0];

            // The current best distance is recomputed on each pass, and a tie keeps the earlier
            // box.
            foreach(Collider spawnCollider in spawnBoxes)
            {
                float distanceSpawnBoxFromPlayer = Vector3.Distance(spawnCollider.transform.position, ReferencePosition);
                float distanceClosestZoneFromPlayer = Vector3.Distance(spawnBoxWithClosestDistance.transform.position, ReferencePosition);

                if (distanceSpawnBoxFromPlayer < distanceClosestZoneFromPlayer)
                {
                    spawnBoxWithClosestDistance = spawnCollider;
                }
            }

            // find a random authorized position to spawn
            int numberOfTests = 50;
            // If none of the 50 random directions lands in an authorized place, nothing spawns on
            // this attempt.
            for(int i = 0; i < numberOfTests; i++)
            {
                // The unit direction is scaled on the horizontal plane at the reference height.
                // For example, distance 100 and direction (0.6, 0.8) gives a point offset by +60
                // in x and +80 in z.
                float2 direction = _random.NextFloat2Direction() * asteroidEvent.distanceFromPlayer;
                Vector3 position = new Vector3(ReferencePosition.x + direction.x, 
                    ReferencePosition.y,
                    ReferencePosition.z + direction.y);

                if (IsInAuthorizedBounds(position))
                {
                    // The asteroid spawns at a random point inside the nearest box's bounds and is
                    // parented to this object; the tested position is used only as the facing
                    // target.
                    var asteroid = Instantiate(asteroidEvent.asteroidGameObject, BoundsHelper.RandomPointInBounds(spawnBoxWithClosestDistance.bounds, ref _random), Quaternion.identity, transform);

                    asteroid.transform.LookAt(position);

                    var asteroidComp = asteroid.GetComponent<Asteroid>();
                    // The flag is true when the local client is the reference client, or when this
                    // instance is the server and the reference client is not connected. It is
                    // false when there is no NetworkManager.
                    asteroidComp.DefineVariables(_random, NetworkManager.Singleton != null && (ReferenceClientId == NetworkManager.Singleton.LocalClientId 
                        || (NetworkManager.Singleton.IsServer && !NetworkManager.Singleton.ConnectedClients.ContainsKey(ReferenceClientId))));
                    asteroidComp.SetLinkedAsteroidEvent(asteroidEvent); // linked asteroid event to control max spawning 
                    asteroidEvent.ChangeExistingAsteroidsCount(1);
                    asteroidEvent.ChangeTotalAsteroidsCount(1);

                    return;
                }
            }
        }

        /// <summary>
        /// Checks the colliders' axis-aligned bounds rather than their exact shapes. With no
        /// authorized places it returns false, so no asteroid can spawn.
        /// </summary>
        private bool IsInAuthorizedBounds(Vector3 position)
        {
            foreach(Collider collider in authorizedPlaces)
            {
                if (collider.bounds.Contains(position))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
