/*
 * Turns an asteroid's impact point into ground effects: a crater and a scaled-down body where a
 * short downward ray meets a Terrain, plus physics debris and resource drops that spread outward
 * in a widening ring. CreateImpact is the public entry point. It makes a container child that is
 * destroyed on a timer, lifts the impact position to the terrain height when the impact sits more
 * than 2 units below it, and then passes that position to CreateBig and CreateDebris. Debris
 * objects are recycled through a pool capped by maxTotalDebris, and the layer mask set in Start
 * filters the downward rays of both creators.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using Random = Unity.Mathematics.Random;

namespace SpaceCraft
{
    public class AsteroidsImpactHandler : MonoBehaviour
    {
        private readonly List<GameObject> debrisPool = new List<GameObject>();
        /// <summary>
        /// Shared by every instance; only the first hitCount entries are read, so hits beyond 1024
        /// are dropped.
        /// </summary>
        private static RaycastHit[] _castBuffer  = new RaycastHit[1024];

        /// <summary>
        /// Despite the name, holds every layer except those from GameConfig.commonIgnoredLayers, so
        /// the rays that use it hit all other layers.
        /// </summary>
        private LayerMask ignoredLayerMasks;
        /// <summary>
        /// Replaced on each CreateImpact call; Unity.Mathematics.Random is a struct, so draws here
        /// advance this copy and leave the caller's generator unchanged.
        /// </summary>
        private Random _random;

        /// <summary>
        /// Once the pool holds more than this, CreateOrGetDebris recycles the oldest entry instead
        /// of instantiating a new one.
        /// </summary>
        private int maxTotalDebris = 1200;
        /// <summary>
        /// Resource drops live for debrisDestroyTime times this value; the container lives for at
        /// least debrisDestroyTime times this value plus 2.
        /// </summary>
        private int spawnedResourcesDestroyMultiplier = 8;
        private float asteroidBodyTimeStay = 200f;
        private string containerName = "RocksContainer";

        private void Start()
        {
            ignoredLayerMasks = ~LayerMask.GetMask(GameConfig.commonIgnoredLayers);
            maxTotalDebris = Performances.ReduceIntAccordingToLevel(maxTotalDebris, 20, 0);
        }

        public void CreateImpact(Vector3 impactPosition, Asteroid asteroid, Random random, bool createResources)
        {
            _random = random;
            
            GameObject container = new GameObject(containerName);
            container.transform.SetParent(this.gameObject.transform);
            // Destroying the container also destroys everything parented to it, so this ends any
            // remaining crater, body or debris. With a debris time of 30 it lasts max(200, 30 ×
            // 10) = 300 seconds; with 15 it lasts max(200, 150) = 200.
            float containerDestroyTime = Mathf.Max(asteroidBodyTimeStay, asteroid.GetDebrisDestroyTime() * (spawnedResourcesDestroyMultiplier + 2));
            Destroy(container, containerDestroyTime);

            // Runs before both creators because each casts its own rays from this possibly
            // corrected position.
            Vector3 impactPositionOnTerrain = GetOnTerrainPositionIfUnder(impactPosition);
            
            CreateBig(impactPositionOnTerrain, container, asteroid);
            CreateDebris(impactPositionOnTerrain, container, asteroid, createResources);
        }
        

        /// <summary>
        /// Create big Asteroid body and crater
        /// </summary>
        /// <param name="impactPosition"></param>
        /// <param name="container"></param>
        /// <param name="asteroid"></param>
        private void CreateBig(Vector3 impactPosition, GameObject container, Asteroid asteroid)
        {
            if(asteroid == null) return;
            
            //Raycast origin
            Vector3 rayOrigin = new Vector3(impactPosition.x, impactPosition.y + 15f, impactPosition.z);

            //Raycast down
            Vector3 rayDir = Vector3.up * -1f;

            // The ray starts 15 units above and is 25 long, so only ground from 15 above to 10
            // below the impact counts; if the first hit is not a Terrain, neither the crater nor
            // the body is created.
            if (Physics.Raycast(new Ray(rayOrigin, rayDir), out RaycastHit hit, 25f, ignoredLayerMasks))
            {
                //If hitting terrain
                if (hit.collider.gameObject.GetComponent<Terrain>() != null)
                {

                    //Create crater
                    if (asteroid.GetCraterGameObject())
                    {
                        GameObject crater = Instantiate(asteroid.GetCraterGameObject());
                        crater.transform.parent = container.transform;
                        crater.transform.position = hit.point;
                        // The 90° X turn maps the crater's local up onto forward, and LookRotation
                        // then points forward along the surface normal, so the crater's up follows
                        // the slope.
                        crater.transform.rotation = Quaternion.LookRotation(hit.normal) * Quaternion.Euler(90, 0, 0); 
                        Destroy(crater, asteroid.GetCraterDestroyTime());
                    }


                    //Create asteroid body
                    if (asteroid.GetPlaceAsteroidBody())
                    {
                        // Copies GetAsteroidBody when GetPlaceAsteroidBody is set; SetActive(true)
                        // activates the copy whatever the source's active state.
                        GameObject asteroidBody = Instantiate(asteroid.GetAsteroidBody());
                        asteroidBody.transform.parent = container.transform;
                        asteroidBody.transform.position = hit.point;
                        asteroidBody.transform.rotation = asteroid.GetAsteroidBody().transform.rotation;
                        asteroidBody.SetActive(true);
                        
                        float scaleMultiplier = 0.7f;
                        asteroidBody.transform.localScale = new Vector3(scaleMultiplier, scaleMultiplier, scaleMultiplier);
                        // The scale replaces the prefab's local scale rather than multiplying it;
                        // the body is then sunk by 0.7 / 7 = 0.1 units.
                        asteroidBody.transform.position = new Vector3(asteroidBody.transform.position.x, asteroidBody.transform.position.y - ((scaleMultiplier * 1f) / 7), asteroidBody.transform.position.z);
                        
                        Destroy(asteroidBody, asteroidBodyTimeStay);
                    }
                }
            }
        }


        /// <summary>
        /// Create all physic debris
        /// </summary>
        /// <param name="impactPosition"></param>
        /// <param name="container"></param>
        /// <param name="asteroid"></param>
        private void CreateDebris(Vector3 impactPosition, GameObject container, Asteroid asteroid, bool createResources)
        {
            
            // Variable for random position direction around impact
            float distance = 0.1f;
            // The scatter radius starts at 0.1 and grows by 0.1 at the end of each iteration that
            // reaches the loop end, giving 0.1, 0.2, 0.3 for the first slots, so debris fan
            // outward.
            float distanceMultiplier = 0.1f;
            
            // Vars for debris decrescendo
            float decrescendoClean = 0.025f;
            // Slots 0 to 4 form the first batch, and the resource slots are counted from this
            // index.
            int nbLaunchedAtStart = 5;
            
            for (int i = 0; i < asteroid.GetDebrisNumber(); i++)
            {
                //Debris shrink with each iteration
                float debrisScale = asteroid.GetDebrisSize() - (decrescendoClean * i);
                // With a debris size of 2, slot 20 gets a scale of 2 − 0.025 × 20 = 1.5. A yOffset
                // of −1 raises later debris by 1 unit because it is subtracted, while the first
                // batch sets +1 to sink theirs.
                float yOffset = -1.0f;
                
                
                //Random offset for debris position
                float2 randomGroundPos = _random.NextFloat2Direction() * distance;
                // NextFloat2Direction gives a unit 2D vector, which is mapped onto X and Z so the
                // offset stays horizontal at the current radius.
                Vector3 impactPositionGroundOffset = new Vector3(impactPosition.x + randomGroundPos.x, impactPosition.y, impactPosition.z + randomGroundPos.y);
                
                
                //Raycast origin
                Vector3 rayOrigin = new Vector3(impactPositionGroundOffset.x, impactPositionGroundOffset.y + 15f, impactPositionGroundOffset.z);
                //Raycast down
                Vector3 rayDir = Vector3.up * -1f;
                
                // When the ray misses, the slot spawns nothing and only the radius grows.
                if (Physics.Raycast(new Ray(rayOrigin, rayDir), out RaycastHit hit, 5000f, ignoredLayerMasks))
                {
                    float numberOfResourceInDebris = asteroid.GetNumberOfResourceInDebris();
                    // The i > nbLaunchedAtStart check keeps slots 0 to 5 as debris. With 3
                    // resources in debris, slots 6, 7 and 8 (i − 5 = 1, 2, 3) become resource
                    // drops, and later slots return to debris. A drop is placed 0.2 above the hit
                    // and lives for debris time × 8, times 1.5 in Creative, so 30 gives 240 or 360
                    // seconds. When createResources is false, those slots produce nothing.
                    bool associatedGroupsHaveResources = asteroid.GetAssociatedGroups() != null && asteroid.GetAssociatedGroups().Count > 0 && i > nbLaunchedAtStart;
                    
                    // Add resources [!!! of MAX number of debris !!!]
                    if((i - nbLaunchedAtStart) <= numberOfResourceInDebris && associatedGroupsHaveResources)
                    {
                        // If we don't allow resources, don't generate anything for this slot
                        if (!createResources) continue;

                        // Spawn resources
                        WorldObjectsHandler.Instance.CreateAndDropOnFloor(asteroid.GetAssociatedGroups()[UnityEngine.Random.Range(0, asteroid.GetAssociatedGroups().Count)], hit.point + Vector3.up * 0.2f, 0, false, true, asteroid.GetDebrisDestroyTime() * spawnedResourcesDestroyMultiplier * (Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().gameMode == DataConfig.GameSettingMode.Creative ? 1.5f : 1f));

                    }
                    // Add debris
                    else
                    {

                        // The prefab is picked with the seeded generator, while the resource group
                        // and the mass use UnityEngine.Random.
                        GameObject debrisGo = asteroid.GetDebrisObjects()[_random.NextInt(0, asteroid.GetDebrisObjects().Count)];
                        // A recycled pooled object may already carry a Rigidbody and a delay
                        // component, which is why the get-or-add calls below are used.
                        GameObject debris = CreateOrGetDebris(debrisGo);
                        
                        // The lifetime is drawn between half and double the asteroid's debris
                        // time, so 30 gives 15 to 60 seconds.
                        Destroy(debris, _random.NextFloat(asteroid.GetDebrisDestroyTime() / 2, asteroid.GetDebrisDestroyTime() * 2));

                        debris.transform.parent = container.transform;
                        debris.transform.position = hit.point + Vector3.up * 0.125f;

                        //Rigidbody to physicalize rock debris
                        Rigidbody rigidbody = debris.GetComponent<Rigidbody>() == null ? debris.AddComponent<Rigidbody>() : debris.GetComponent<Rigidbody>();
                        rigidbody.mass = UnityEngine.Random.Range(170f, 230f);
                        
                        
                        //First debris batch is bigger, higher and more damped
                        if (i < nbLaunchedAtStart)
                        {
                            // First-batch debris are doubled in size and placed at the offset
                            // impact point instead of the ground hit. They are then sunk by 1
                            // unit, with higher damping and no impulse.
                            debrisScale = asteroid.GetDebrisSize() * 2;
                            yOffset = 1.0f;
                           rigidbody.linearDamping = 1;
                           debris.transform.position = impactPositionGroundOffset;
                        }
                        else
                        {
                           rigidbody.linearDamping = 0.5f;
                           // Later debris end up 1.125 above the hit (0.125 plus the subtracted −1
                           // offset) and are thrown along the surface normal with an impulse of
                           // 1500.
                           rigidbody.AddForce(hit.normal * 1500f, ForceMode.Impulse);
                        }

                        ComponentDestroyAfterDelay rockDelayScript = debris.GetComponent<ComponentDestroyAfterDelay>() == null ? debris.AddComponent<ComponentDestroyAfterDelay>() : debris.GetComponent<ComponentDestroyAfterDelay>();
                        rockDelayScript.DestroyAfterDelay(20, rigidbody);

                        // Applies yOffset after the branch has chosen the base position.
                        debris.transform.position = new Vector3(debris.transform.position.x, debris.transform.position.y - yOffset, debris.transform.position.z);
                        
                        debris.AddComponent<DestroyIfInLivable>();
                        
                        float yRotation = _random .NextFloat() * 360f;
                        
                        Quaternion quaternionX = Quaternion.Euler(0, 0, yRotation);
                        // Rotations apply right to left: the X tilt maps local up onto forward,
                        // the Z term spins the debris by a random angle about that axis, and
                        // LookRotation aligns forward with the hit normal, giving a random spin
                        // around the normal.
                        Quaternion quaternionTotal = Quaternion.LookRotation(hit.normal) * (quaternionX * Quaternion.Euler(90, 0, 0));
                        
                        debris.transform.rotation = quaternionTotal;
                        
                        // This multiplies the current scale, which is Vector3.one for recycled
                        // objects and the prefab scale for new ones. Only X is tested before the
                        // whole scale is forced to 1, so no debris ends below 1 on X.
                        debris.transform.localScale *= debrisScale;
                        if (debris.transform.localScale.x < 1f)
                        {
                            debris.transform.localScale = new Vector3(1f, 1f, 1f);
                        }
                    }
                }
                
                distance += distanceMultiplier;
            }
        }
        
        private GameObject CreateOrGetDebris(GameObject _toSpawnGameObject)
        {
            // The pool grows by one per call until it exceeds maxTotalDebris; after that, each
            // call moves its oldest entry to the back. The count then stays at maxTotalDebris + 1,
            // so a limit of 1200 settles at 1201.
            if (debrisPool.Count > maxTotalDebris)
            {
                GameObject firstGameObject = debrisPool[0];
                debrisPool.RemoveAt(0);
                // A destroyed entry compares equal to null in Unity; it is dropped from the list
                // and a fresh instance is added in its place.
                if (firstGameObject != null)
                {
                    debrisPool.Add(firstGameObject);
                    // Reset because CreateDebris multiplies the scale rather than setting it.
                    firstGameObject.transform.localScale = Vector3.one;
                    return firstGameObject;
                }
                
            }

            GameObject newObject = Instantiate(_toSpawnGameObject);
            debrisPool.Add(newObject);
            return newObject;
        }


        /// <summary>
        /// Inspect if impactPosition is under the floor, if yes set the position height to the on ground ray hit.
        /// </summary>
        /// <param name="_impactPosition"></param>
        /// <returns></returns>
        private Vector3 GetOnTerrainPositionIfUnder(Vector3 _impactPosition)
        {
            
            //Raycast origin
            Vector3 rayOrigin = new Vector3(_impactPosition.x, _impactPosition.y + 250f, _impactPosition.z);

            // Unlike the other casts, this one uses no layer mask; it starts 250 units above the
            // impact and reaches 5000 down.
            int hitCount = Physics.RaycastNonAlloc(new Ray(rayOrigin, Vector3.up * -1f), _castBuffer, 5000f);
            
            //if we hit below the position of the impact
            float heightDiff = -2f;
            
            //Check all hits until terrain
            for (int i = 0; i < hitCount; i++)
            {
                ref readonly RaycastHit hit = ref _castBuffer[i];

                // The first Terrain found in the buffer decides the result, and hits on other
                // colliders are passed over.
                if (hit.collider.gameObject.GetComponent<Terrain>() != null)
                {
                    // Snaps only when the impact is more than 2 units below the terrain. An impact
                    // at y 10 with terrain at 13 gives −3 and returns y 13, while terrain at 11
                    // gives −1 and keeps y 10.
                    if ((_impactPosition - hit.point).y < heightDiff)
                    {
                        return new Vector3(_impactPosition.x, hit.point.y, _impactPosition.z);
                    }
                    else
                    {
                        return _impactPosition;
                    }
                }
            }

            // With no Terrain hit, the position is returned unchanged.
            return _impactPosition;
        }
    }
}
