/*
 * Marks a construction ghost as blocked while its trigger volume touches relevant colliders, and
 * draws error-material boxes around what it touches. On a ghost, Start copies the collider found
 * under each child tagged ConstructibleCollisionDetector into a trigger collider on this object
 * and makes sure a Rigidbody exists; on any other object those tagged children are destroyed.
 * OnTriggerEnter filters out many kinds of collider and records the rest in a set, OnTriggerExit
 * removes them, and the set's size decides isConstraintRespected. A coroutine rebuilds the
 * highlight cubes every 0.1 seconds when the set has changed, and OnDestroy removes them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public class ConstraintNotColliding : BuildConstraint
    {
        /// <summary>
        /// The collideWith flags choose whether terrain, minables, water and rocks count as
        /// blocking. dontCollideWithTriggers makes other trigger colliders ignored.
        /// </summary>
        public bool collideWithTerrain;
        public bool collideWithMinables = true;
        public bool collideWithWater = true;
        public bool collideWithRocks = true;
        public bool dontCollideWithTriggers;
        public bool stillAllowsButDisplayOverrideMaterial;
        /// <summary>
        /// A set, so a collider that enters again isn't counted twice. Destroyed colliders compare
        /// equal to null and are purged on the next enter.
        /// </summary>
        HashSet<Collider> _collidersTriggered = new HashSet<Collider>();
        List<GameObject> _highlightsCubes = new List<GameObject>();
        private Material _cantConstructMaterial;
        /// <summary>
        /// Dirty flag raised on every set change and cleared by the highlight coroutine once it has
        /// redrawn.
        /// </summary>
        private bool _collidersTriggeredHasChanged;

        void Start()
        {
            // Must run first: base.Start's Destroy(this) is deferred to the end of the frame, so
            // the rest of Start still executes and needs the explicit ghost check below.
            DestroyCollisionDetectorTriggerIfNotOnGhost();

            base.Start();
            _cantConstructMaterial = Managers.GetManager<VisualsResourcesHandler>().GetGhostMaterialError();

            if (GetComponent<ConstructibleGhost>() == null)
            {
                return;
            }

            foreach (var hTag in GetComponentsInChildren<HomemadeTag>())
            {
                if (hTag.GetHomemadeTag() == DataConfig.HomemadeTag.ConstructibleCollisionDetector)
                {
                    BoxCollider boxC = hTag.gameObject.GetComponentInChildren<BoxCollider>();
                    // If a capsule exists it is copied and any box is ignored.
                    CapsuleCollider cList = hTag.gameObject.GetComponentInChildren<CapsuleCollider>();
                    if (cList != null)
                    {
                        CapsuleCollider collider = gameObject.AddComponent<CapsuleCollider>();
                        collider.isTrigger = true;
                        collider.center = cList.bounds.center;
                        collider.radius = cList.radius;
                        collider.height = cList.height;
                    }
                    else if (boxC != null)
                    {
                        BoxCollider collider = gameObject.AddComponent<BoxCollider>();
                        collider.isTrigger = true;
                        collider.center = boxC.bounds.center;
                        collider.size = boxC.bounds.size;
                    }
                    // To support triggers detection
                    if (gameObject.GetComponent<Rigidbody>() == null)
                    {
                        // Unity only sends trigger messages when one of the pair has a Rigidbody;
                        // kinematic keeps physics from moving the ghost.
                        gameObject.AddComponent<Rigidbody>().isKinematic = true;
                    }
                }
            }
            // Started only on ghosts, since non-ghosts returned earlier.
            StartCoroutine(HighlightOtherCollidingsCoroutine(0.1f));
        }
        private void OnTriggerEnter(Collider other)
        {
            _collidersTriggered.RemoveWhere(content => content == null);

            // Trigger colliders are skipped only when dontCollideWithTriggers is set; solid
            // colliders always go through the filters.
            if (dontCollideWithTriggers == false || other.isTrigger == false)
            {
                // Ignore some layers here
                Sector sector = other.gameObject.GetComponent<Sector>();
                if (sector != null) { return; }
                SectorEnter sectorEnter = other.gameObject.GetComponent<SectorEnter>();
                if (sectorEnter != null) { return; }
                SectorExit sectorExit = other.gameObject.GetComponent<SectorExit>();
                if (sectorExit != null) { return; }
                EnvironmentVolume environmentVolume = other.gameObject.GetComponent<EnvironmentVolume>();
                if (environmentVolume != null) { return; }
                Volume volume = other.gameObject.GetComponent<Volume>();
                if (volume != null) { return; }
                AchievementLocation achievementLocation = other.gameObject.GetComponent<AchievementLocation>();
                if (achievementLocation != null) { return; }
                GenerateOnTrigger generateOnTrigger = other.gameObject.GetComponent<GenerateOnTrigger>();
                if (generateOnTrigger != null) { return; }

                if (collideWithTerrain == false)
                {
                    Terrain terrain = other.gameObject.GetComponent<Terrain>();
                    if (terrain != null) { return; }
                }
                // Colliders on the deconstruction, sector, ignore-raycast and panel layers never
                // block.
                if (other.gameObject.layer == LayerMask.NameToLayer(GameConfig.layerDeconstructionName)) { return; }
                if (other.gameObject.layer == LayerMask.NameToLayer(GameConfig.layerSectorName)) { return; }
                if (other.gameObject.layer == LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast)) { return; }
                if (other.gameObject.layer == LayerMask.NameToLayer(GameConfig.layerPanelName)) { return; }
                HomemadeTag homemadeTag = other.gameObject.GetComponent<HomemadeTag>();
                if (homemadeTag != null && homemadeTag.GetHomemadeTag() == DataConfig.HomemadeTag.IgnoreCollisionForConstraintNotColling) { return; }
                if (collideWithWater == false && other.gameObject.layer == LayerMask.NameToLayer(GameConfig.layerWaterName)) { return; }

                if (collideWithMinables == false)
                {
                    ActionMinable minable = other.gameObject.GetComponent<ActionMinable>();
                    if (minable != null) { return; }
                }

                if (collideWithRocks == false)
                {
                    var rockOrPlant = other.gameObject.GetComponentInParent<GroupNetworkBase>();
                    // With collideWithRocks false, a collider is kept only if it or a parent has a
                    // GroupNetworkBase; any other collider is ignored.
                    if (rockOrPlant == null) { return; }
                }

                // Add returns false for a collider already present, so the dirty flag is raised
                // only for new entries.
                if (_collidersTriggered.Add(other))
                {
                    SetConstraintRespected(true);
                    _collidersTriggeredHasChanged = true;
                }
            }
        }
        private void OnTriggerExit(Collider other)
        {
            if (_collidersTriggered.Contains(other))
            {
                _collidersTriggered.Remove(other);
                // The ghost stays blocked while any recorded collider remains: with two inside and
                // one leaving, the count is 1 and it is still blocked.
                SetConstraintRespected(_collidersTriggered.Count > 0);
                _collidersTriggeredHasChanged = true;
            }
        }
        /// <summary>
        /// The argument means "touching", so true makes the constraint not respected.
        /// </summary>
        void SetConstraintRespected(bool isTouching)
        {
            isConstraintRespected = !isTouching;
        }
        private void DestroyCollisionDetectorTriggerIfNotOnGhost()
        {
            if (GetComponent<ConstructibleGhost>() == null)
            {
                foreach (var hTag in GetComponentsInChildren<HomemadeTag>())
                {
                    if (hTag.GetHomemadeTag() == DataConfig.HomemadeTag.ConstructibleCollisionDetector)
                    {
                        Destroy(hTag.gameObject);
                    }
                }
            }
        }
        IEnumerator HighlightOtherCollidingsCoroutine(float timeRepeat)
        {
            while (true)
            {
                // The flag is checked before waiting, so the first redraw can happen on the first
                // pass.
                if (_collidersTriggeredHasChanged)
                {
                    HighlightOtherCollidings();
                    _collidersTriggeredHasChanged = false;
                }
                yield return new WaitForSeconds(timeRepeat);
            }
        }
        /// <summary>
        /// Destroys every previous cube, then builds one per recorded collider. Indices 0 to 10
        /// pass the break, so at most 11 are drawn.
        /// </summary>
        void HighlightOtherCollidings()
        {
            for (int i = _highlightsCubes.Count - 1; i > -1; i--)
            {
                Destroy(_highlightsCubes[i]);
            }

            for (int i = 0; i < _collidersTriggered.Count; i++)
            {
                if (i > 10) { break; }
                // ElementAt walks the set from its start, and the set's order is unspecified, so
                // which colliders are drawn past 11 is arbitrary.
                Collider col = _collidersTriggered.ElementAt(i);
                if (col == null) { continue; }
                GameObject cubeHighlight = GameObject.CreatePrimitive(PrimitiveType.Cube);
                Bounds boundsOfChild = BoundsHelper.GetBoundsOfChildren(col.gameObject);
                // Falls back to the collider's own bounds when the children yield a zero-size box.
                if (boundsOfChild.size == Vector3.zero) { boundsOfChild = col.bounds; }
                cubeHighlight.transform.position = boundsOfChild.center;
                // Scaled by 10% so the box fully encloses the object.
                cubeHighlight.transform.localScale = boundsOfChild.size * 1.1f;
                // The primitive's collider is removed so the highlight takes no part in physics,
                // including this trigger.
                Destroy(cubeHighlight.gameObject.GetComponent<Collider>());
                cubeHighlight.GetComponent<MeshRenderer>().sharedMaterials = new Material[1] { _cantConstructMaterial };
                cubeHighlight.GetComponent<MeshRenderer>().shadowCastingMode = ShadowCastingMode.Off;
                if (_highlightsCubes.Contains(cubeHighlight) == false)
                {
                    _highlightsCubes.Add(cubeHighlight);
                }
            }
        }
        public bool GetStillAllowsButDisplayOverrideMaterial()
        {
            return stillAllowsButDisplayOverrideMaterial;
        }
        /// <summary>
        /// Emptying the set first makes the redraw only delete cubes.
        /// </summary>
        private void OnDestroy()
        {
            _collidersTriggered.Clear();
            HighlightOtherCollidings();
        }
    }
}
