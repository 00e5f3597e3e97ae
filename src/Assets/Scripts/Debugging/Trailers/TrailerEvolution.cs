/*
 * Runs a scripted terraforming showcase over the current world. StartABuild resets world units,
 * hides the constructed objects, plants small trees around the spot at the screen center, and
 * starts two timed loops. One loop re-enables the hidden constructions one by one. The other
 * raises the terraformation value geometrically and, as it passes the configured stages, moves
 * water, tints terrain, grows the trees and changes rain. While a run is active, Update orbits the
 * camera around the tree spot and spins the other planets, and ToggleBuild alternates between
 * starting a fresh run and stopping the loops.
 */
using UnityEngine;
using Cinemachine;
using System.Collections.Generic;
using System.Collections;

namespace SpaceCraft
{
    public class TrailerEvolution : MonoBehaviour
    {
        /// <summary>
        /// Snapshot of the constructed world objects, taken when a run starts; GetNextObject walks
        /// it in order.
        /// </summary>
        private List<WorldObject> toConstruct = new List<WorldObject>();
        private WorldUnitsHandler worldUnitsHandler;
        /// <summary>
        /// Cursor into toConstruct. GetNextObject only moves it forward, so an object it passes
        /// over is not offered again until the next StartABuild.
        /// </summary>
        private int indexOfContruction = 0;
        /// <summary>
        /// True between StartABuild and StopBuild; Update does nothing while it is false.
        /// </summary>
        private bool isEvolutioning = false;
        private PlayerPerformances playerPerformances;
        private TerrainVisualsHandler terrainVisualsHandler;

        public bool cameraCentered;
        public bool onlyWhatsOnScreen;
        public float cameraRotationSpeed;
        public float cameraDirectionModifier;
        public float cameraZoomValue;

        public float buildEvery;
        public float terraformationSpeed;
        public float increaseTiFactor;
        /// <summary>
        /// Value written into the terraformation unit on each evolution tick, then multiplied by
        /// increaseTiFactor. With 1.1 it goes 1, 1.1, 1.21 and so on.
        /// </summary>
        private float currentTiFactor = 1f;
        private List<WorldUnitPositioning> allWaterPositioning = new List<WorldUnitPositioning>();
        public int increaseMoss;
        public TerraformStage startMoss;
        public Color mossColor;
        public List<GameObject> objectsToPlantAround;
        private GameObject treesContainer;
        public TerraformStage startTreesStage;
        public float increasePlantsFactor;
        /// <summary>
        /// Terrain point found by the center-screen ray in PlantRandomTrees. Update only orbits the
        /// camera once this is non-zero.
        /// </summary>
        private Vector3 hitPosition;
        public int treeSpawnCount;
        public float treesMaxSize;
        public float treesRadius;
        private Camera mainCamera;
        public float planetRotationSpeed;

        private List<EnvironmentOtherPlanet> planets;
        private PlayerParticles playerParticles;
        public TerraformStage rainStageStart;
        public TerraformStage rainStageEnd;
        public TerraformStage waterStartPositioning;
        public TerraformStage waterEndPositioning;

        void Start()
        {
            worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(
                delegate
                {
                    // playerPerformances is filled only once the local player has started;
                    // GetNextObject needs it when onlyWhatsOnScreen is set.
                    playerPerformances = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerPerformances();
                }
            );

            terrainVisualsHandler = Managers.GetManager<TerrainVisualsHandler>();
            // Parent of every planted tree, so a new run can clear them and the evolution loop can
            // show and grow them as a group.
            treesContainer = new GameObject("Trees");
            mainCamera = Camera.main;

            playerParticles = FindFirstObjectByType<PlayerParticles>();
        }

        public void StartABuild()
        {
            isEvolutioning = true;

            // Init.
            ResetAllValues();
            // Gathered here so Update, which only runs past its guard after this method, always
            // has a list to rotate.
            planets = new List<EnvironmentOtherPlanet>(
                FindObjectsByType<EnvironmentOtherPlanet>(FindObjectsSortMode.None)
                );
            SetWorldObjects();
            indexOfContruction = 0;
            // The index is reset and objects are hidden before the build loop starts, so that loop
            // reveals them from a hidden state.
            HideAllConstructions();

            // Stop all loops.
            StopAllCoroutines();

            // Start building loop.
            StartCoroutine(BuildObjectsCoroutine(buildEvery));

            // Start evolution spawn loop.
            StartCoroutine(EvolutionCoroutine(terraformationSpeed));

            // Configure water.
            currentTiFactor = 1;
            allWaterPositioning = new List<WorldUnitPositioning>();
            foreach (var water in FindObjectsByType<WaterVolume>(FindObjectsSortMode.None))
            {
                WorldUnitPositioning volume = water.GetComponent<WorldUnitPositioning>();
                allWaterPositioning.Add(volume);

                // Each volume drops to its lowest position and is bound to the water start and end
                // stages that its later evolution updates use.
                volume.GoToStart();
                volume.startTerraformStage = waterStartPositioning;
                volume.endTerraformStage = waterEndPositioning;
            }

            // Config player.
            Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerMovable().SetFlyMode(true);
            // The UI, hand and unlock alerts are turned off so that they do not appear in the
            // frame.
            Managers.GetManager<VisualsToggler>().SetUi(false);
            Managers.GetManager<VisualsToggler>().SetHand(false);
            FindFirstObjectByType<AlertUnlockables>().TotallyStopAlerts();

            // Apply settings.
            for (int i = 0; i < terrainVisualsHandler.GetTerrainLayerDataCount(); i++)
            {
                var firstTerrainLayer = terrainVisualsHandler.GetTerrainLayerData(i);
                // Lerp 0 with the moss color as base, so the evolution loop can raise the lerp
                // step by step from this starting point.
                firstTerrainLayer.SetColorBaseLerp(0);
                firstTerrainLayer.SetColorBase(mossColor);
                terrainVisualsHandler.UpdateTerrainLayer(firstTerrainLayer);
            }

            PlantRandomTrees();
        }

        private void StopBuild()
        {
            isEvolutioning = false;
            // Only the camera offset and the loops are reset; the fly mode, hidden UI and terrain
            // settings from StartABuild stay as they are.
            mainCamera.transform.localPosition = Vector3.zero;
            StopAllCoroutines();
        }

        public void ToggleBuild()
        {
            if (isEvolutioning)
            {
                StopBuild();
            }
            else
            {
                StartABuild();
            }
        }

        private void Update()
        {
            if (!isEvolutioning)
            {
                return;
            }

            // hitPosition stays zero when no terrain was hit or no trees were requested, and then
            // the camera is left alone.
            if (hitPosition != Vector3.zero && cameraCentered == true)
            {
                StickCameraToCenter();
            }

            // Planet rotation.
            foreach (var planet in planets)
            {
                // Each axis turns by planetRotationSpeed degrees per second, because the speed is
                // scaled by frame time.
                planet.gameObject.transform.Rotate(
                    planetRotationSpeed * Time.deltaTime,
                    planetRotationSpeed * Time.deltaTime,
                    planetRotationSpeed * Time.deltaTime
                    );
            }
        }

        private void StickCameraToCenter()
        {
            // Camera stick to center.
            mainCamera.transform.LookAt(hitPosition);
            // The sign of cameraDirectionModifier sets the orbit direction. At speed 10 and 0.02 s
            // per frame the camera turns 0.2 degrees per frame.
            mainCamera.transform.RotateAround(
                hitPosition,
                Vector3.up * cameraDirectionModifier,
                cameraRotationSpeed * Time.deltaTime
                );

            mainCamera.transform.Translate(
                Vector3.forward * cameraZoomValue * Time.deltaTime
                );
        }

        private void SetWorldObjects()
        {
            // Setup building all constructed objects.
            var allWOs = WorldObjectsHandler.Instance.GetConstructedWorldObjects();
            // Cleared first so that a repeated StartABuild does not add the same objects twice.
            toConstruct.Clear();
            foreach (WorldObject whorldObject in allWOs)
            {
                toConstruct.Add(whorldObject);
            }
        }

        private void ResetAllValues()
        {
            // New game state.
            JsonableWorldState jsonable = new JsonableWorldState();
            worldUnitsHandler.CreateAndSetUnits(jsonable);
            worldUnitsHandler.GetUnit(DataConfig.WorldUnitType.Energy).SetCurrentTotalValue(
                1e31f // An infinity of energy.
                );


            // All resources at 0 per second.
            var allResources = worldUnitsHandler.GetAllWorldUnits();
            foreach (WorldUnit resource in allResources)
            {
                // Rates are zeroed so that only the evolution loop changes unit totals.
                resource.ResetValuesPerSec();
            }

            // Set all water volumes to lowest positioning.
            foreach (var volume in allWaterPositioning)
            {
                volume.GoToStart();
            }
        }

        private void HideAllConstructions()
        {
            foreach (WorldObject whorldObject in toConstruct)
            {
                // Objects without a GameObject are skipped. GetNextObject skips them the same way.
                if (whorldObject.GetGameObject() == null)
                {
                    continue;
                }
                whorldObject.GetGameObject().SetActive(false);
            }
        }

        private void PlantRandomTrees()
        {
            GameObjects.DestroyAllChildren(treesContainer, false);
            // Trees stay hidden until the terraformation value passes startTreesStage.
            treesContainer.SetActive(false);

            // RaycastAll returns every collider along the ray, not just the nearest. Each terrain
            // among them becomes a planting center.
            var hits = new List<RaycastHit>(Physics.RaycastAll(
                mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)),
                5000 // Meters.
                ));

            // Layers
            var planetGroundLayerMask = ~LayerMask.GetMask(GameConfig.commonIgnoredLayers);

            foreach (var hit in hits)
            {
                // Skip if not terrain.
                if (hit.collider.gameObject.GetComponent<Terrain>() == null)
                {
                    continue;
                }

                for (int i = 0; i < treeSpawnCount; i++)
                {
                    // Get random position.
                    Vector2 circle = Random.insideUnitCircle * treesRadius;

                    Vector3 randomPos;
                    randomPos = new Vector3(hit.point.x + circle.x, hit.point.y, hit.point.z + circle.y);

                    // The ray starts 1000 m above the sampled point and looks 5000 m down, so
                    // ground up to about 4000 m below that point is still found.
                    Vector3 origin = new Vector3(randomPos.x, randomPos.y + 1000, randomPos.z);
                    Vector3 direction = Vector3.up * -1;
                    var ray = new Ray(origin, direction);
                    if (Physics.Raycast(ray, out RaycastHit hitInfo, 5000, planetGroundLayerMask)) // 5km max raycast distance.
                    {
                        // Random.Range with ints excludes the upper bound, so any index is valid.
                        // An empty list would throw here.
                        var newTree = Instantiate<GameObject>(objectsToPlantAround[Random.Range(0, objectsToPlantAround.Count)]);
                        newTree.transform.parent = treesContainer.transform;
                        newTree.transform.position = hitInfo.point;

                        // Offset tree height slightly.
                        float margin = -0.1f;
                        // Subtracting a negative margin lifts the tree by 0.1.
                        newTree.transform.position = new Vector3(
                            newTree.transform.position.x , 
                            newTree.transform.position.y - margin,
                            newTree.transform.position.z
                            );

                        // Make tree random rotation y.
                        float randomRotY = Random.value * 360;
                        Quaternion newY = Quaternion.Euler(0, 0, randomRotY);
                        Quaternion rotation = Quaternion.LookRotation(Vector3.up);
                        // The random roll around the local Z axis, combined with the 90 degree X
                        // turn and the up-facing look rotation, gives the tree a random heading.
                        Quaternion targetRotation = rotation * (newY * Quaternion.Euler(90, 0, 0)); // Assuming the object was built from the ground (looking at OBJ from top).
                        newTree.transform.rotation = targetRotation;

                        // Make tree small.
                        float rescale = 0.1f;
                        // Every tree starts at 0.1 scale; the evolution loop grows it up to
                        // treesMaxSize.
                        newTree.transform.localScale = new Vector3(rescale, rescale, rescale);

                        var groups = newTree.GetComponentsInChildren<LODGroup>();
                        foreach (LODGroup group in groups)
                        {
                        }
                    }

                    // Set for every spawn attempt, even when the downward ray misses. With several
                    // terrain hits, the last one becomes the camera target.
                    hitPosition = hit.point;
                }
            }
        }

        private IEnumerator BuildObjectsCoroutine(float timeRepeat)
        {
            while (true)
            {
                // Get a new object that has not been spawned yet. 
                GameObject newObjectToConstruct = GetNextObject();
                // Once the list is used up, GetNextObject returns null, and the loop keeps waiting
                // without doing anything until it is stopped.
                if (newObjectToConstruct != null)
                {
                    newObjectToConstruct.SetActive(true);
                }
                yield return new WaitForSeconds(timeRepeat);
            }

        }

        private IEnumerator EvolutionCoroutine(float timeRepeat)
        {
            while (true)
            {
                // Increase Ti.
                worldUnitsHandler.GetUnit(
                    DataConfig.WorldUnitType.Terraformation).SetCurrentTotalValue(currentTiFactor);
                currentTiFactor *= increaseTiFactor;

                // Update water.
                foreach (var volume in allWaterPositioning)
                {
                    // Volumes destroyed since the run began compare equal to null under Unity's
                    // rules and are skipped.
                    if (volume == null)
                    {
                        continue;
                    }
                    volume.UpdateEvolutionPositioning();
                }


                // Apply change on terrain visuals and objects on planet.
                #region 
                if (currentTiFactor > startMoss.GetStageStartValue())
                {
                    // Increase moss.
                    for (int i = 0; i < terrainVisualsHandler.GetTerrainLayerDataCount(); i++)
                    {
                        var firstTerrainLayer = terrainVisualsHandler.GetTerrainLayerData(i);
                        firstTerrainLayer.SetColorBaseLerp(
                            firstTerrainLayer.GetColorBaseLerp() + increaseMoss
                            );
                        terrainVisualsHandler.UpdateTerrainLayer(firstTerrainLayer);
                    }
                }

                if (currentTiFactor > startTreesStage.GetStageStartValue())
                {
                    treesContainer.SetActive(true);
                    // Tree grow.
                    var allTrees = treesContainer.transform.GetComponentsInChildren<Transform>();
                    foreach (Transform transform in allTrees)
                    {
                        if (transform.parent != treesContainer.transform)
                        {
                            continue;
                        }
                        // Growth stops only after the scale is already above the maximum, so a
                        // tree can overshoot by one step. With a step of 0.1 and a maximum of
                        // 0.25, the scale goes 0.1, 0.2, 0.3 and then stops.
                        if (transform.localScale.x > treesMaxSize)
                        {
                            continue;
                        }
                        transform.localScale += new Vector3(
                            increasePlantsFactor,
                            increasePlantsFactor,
                            increasePlantsFactor
                            );

                        // Update conditions for vegetation tree.
                        foreach (VegetationTree vegetationTree in transform.gameObject.GetComponentsInChildren<VegetationTree>())
                        {
                            vegetationTree.UpdateConditions();
                        }
                    }
                }

                // Is rain inactive ?
                if (currentTiFactor > rainStageEnd.GetStageStartValue())
                {
                    // Inactive rain.
                    var emission = playerParticles.rainParticles.main;
                    playerParticles.SetRainParticlesEmission(0);
                }
                else if (currentTiFactor > rainStageStart.GetStageStartValue())
                {
                    // Speed up rain.
                    var emission = playerParticles.rainParticles.main;
                    // MainModule is a handle onto the particle system, so setting a property on
                    // this local copy still changes the live system.
                    emission.simulationSpeed = 150;
                    playerParticles.SetRainParticlesEmission(200);
                }
                #endregion

                yield return new WaitForSeconds(timeRepeat);
            }
        }

        private GameObject GetNextObject()
        {
            // Each call makes at most 1000 attempts, which bounds the work a single build tick can
            // do when many objects are skipped.
            int SafeCount = 1000;
            for (int i = 0; i < SafeCount; i++)
            {
                // The index advances before it is read, so each call continues just past the
                // object returned last time.
                indexOfContruction++;

                // Out of range on list.
                if (indexOfContruction >= toConstruct.Count)
                {
                    break;
                }

                GameObject object_ = toConstruct[indexOfContruction].GetGameObject();
                if (object_ == null)
                {
                    continue;
                }

                var bounds = BoundsHelper.GetBoundsOfChildren(object_);

                // If not on camera.
                if (onlyWhatsOnScreen == false)
                {
                    return object_;
                }
                // With onlyWhatsOnScreen set, off-screen objects are passed over for the rest of
                // the run. For example, from index 5 with object 6 off screen and object 7
                // visible, the call returns 7, and 6 is never shown.
                if (playerPerformances.IsSeenByCamera(
                    bounds
                    ))
                {
                    return object_;
                }
            }

            return null;
        }
    }
}
