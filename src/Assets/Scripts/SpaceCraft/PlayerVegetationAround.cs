/*
 * StartHerbsPlacement checks the settings, prepares the ray mask and terrain layer, and restarts
 * one coroutine. Every updateInterval seconds, that coroutine first drops herbs that vanished or
 * lie beyond twice the radius, then adds at most one herb while fewer than maxHerbsToSpawn exist.
 * It does nothing until the world handler is found and its values have reached herbsStart. Herbs
 * are tracked only in _herbsSpawned and are destroyed with this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    // Once the planet has reached the herbs stage, grows herbs (decoration, not saved) on the terrain around the player,
    // and removes those left far behind.
    public class PlayerVegetationAround : MonoBehaviour
    {
        public bool isActive = false;
        public TerraformStage herbsStart;
        public List<GameObject> herbsToSpawn = new List<GameObject>();
        public int maxHerbsToSpawn;
        public int radius;
        public float updateInterval;

        private readonly List<GameObject> _herbsSpawned = new List<GameObject>();
        private WorldUnitsHandler _worldUnitsHandler;
        private LayerMask _layerMasks;
        private int _terrainLayer;

        public void StartHerbsPlacement()
        {
            if (isActive == false || herbsToSpawn.Count == 0)
            {
                return;
            }

            // A zero or negative interval would make the wait last no time, so it becomes one
            // second; the value is read once when the coroutine starts.
            if (updateInterval <= 0)
            {
                updateInterval = 1;
            }

            // Rays pass through the ignored and water layers and hit whatever else lies below; the
            // hit must then be terrain.
            _layerMasks = ~LayerMask.GetMask(GameConfig.commonIgnoredAndWater);
            _terrainLayer = LayerMask.NameToLayer(GameConfig.layerTerrainName);
            // Ends the loop of an earlier call, so calling twice never runs two loops.
            StopAllCoroutines();
            StartCoroutine(PlaceHerbs());
        }

        private IEnumerator PlaceHerbs()
        {
            WaitForSeconds wait = new WaitForSeconds(updateInterval);
            while (true)
            {
                if (_worldUnitsHandler == null)
                {
                    _worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
                }

                if (_worldUnitsHandler != null && _worldUnitsHandler.IsWorldValuesAreBetweenStages(herbsStart, null))
                {
                    CleanFarAwayHerbs();
                    if (_herbsSpawned.Count < maxHerbsToSpawn)
                    {
                        PlaceHerb();
                    }
                }

                yield return wait;
            }
        }

        private void PlaceHerb()
        {
            // Offset within a disc around the player: with radius 10, x and z each move at most 10
            // m.
            Vector2 randomPos = Random.insideUnitCircle * radius;
            // The ray starts 6 m above the player and reaches 12 m, so only ground within 6 m
            // above or below the player's height is found.
            Vector3 posRayFar = new Vector3(transform.position.x + randomPos.x, transform.position.y + 6, transform.position.z + randomPos.y);
            Ray ray = new Ray(posRayFar, Vector3.up * -1f);

            if (Physics.Raycast(ray, out RaycastHit raycastHit, maxDistance: 12, layerMask: _layerMasks)
                && raycastHit.collider.gameObject.layer == _terrainLayer)
            {
                GameObject prefab = herbsToSpawn[Random.Range(0, herbsToSpawn.Count)];
                Quaternion randomRotAroundNormal = Quaternion.Euler(0, 0, Random.value * 360);
                // LookRotation points the prefab's forward along the normal; the 90° turn about X
                // first brings its up axis onto forward, so up ends along the normal, and the
                // random Z angle spins it around that normal.
                Quaternion rotation = Quaternion.LookRotation(raycastHit.normal) * (randomRotAroundNormal * Quaternion.Euler(90, 0, 0));
                _herbsSpawned.Add(Instantiate(prefab, raycastHit.point, rotation));
            }
        }

        private void CleanFarAwayHerbs()
        {
            // Backwards, so RemoveAt shifts only entries already visited.
            for (int i = _herbsSpawned.Count - 1; i > -1; i--)
            {
                GameObject herb = _herbsSpawned[i];
                // Herbs destroyed elsewhere leave the count, so new ones can grow.
                if (herb == null)
                {
                    _herbsSpawned.RemoveAt(i);
                }
                else if (Vector3.Distance(transform.position, herb.transform.position) > radius * 2)
                {
                    // Beyond twice the radius: with radius 10, herbs more than 20 m away go, which
                    // leaves a margin past the 10 m where herbs are placed.
                    Destroy(herb);
                    _herbsSpawned.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Herbs were instantiated without a parent, so they are destroyed here rather than
        /// outliving this object.
        /// </summary>
        private void OnDestroy()
        {
            foreach (GameObject herb in _herbsSpawned)
            {
                if (herb != null)
                {
                    Destroy(herb);
                }
            }
            _herbsSpawned.Clear();
        }
    }
}
