/*
 * Tracks whether a position lies inside the scene's water and shifts the render queue of the water
 * materials when the main camera crosses the surface. InitWaterVolumes gathers every WaterVolume
 * in the scene, keeps the box colliders of those not excluded from energy detection, and starts a
 * once-per-second check of the Terraformation unit. Until that unit passes the start value of
 * waterTerraformStage, IsUnderWater returns false for every position. Once it passes, the check
 * stops and the flag stays set. Update and OnDestroy both write to the same material list: Update
 * shifts the queue by one, and OnDestroy restores the value captured in Start.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    public class WaterHandler : MonoBehaviour
    {
        public TerraformStage waterTerraformStage;
        public System.Collections.Generic.List<Material> waterMaterials;
        /// <summary>
        /// Render queue of the first water material, captured in Start and used as the base for
        /// every material in the list.
        /// </summary>
        int _initialRenderQueue;
        /// <summary>
        /// Result of the previous frame's camera check, so the materials are touched only when the
        /// state flips.
        /// </summary>
        bool _lastUnderwater;
        bool hasWaterStartedToRise;

        List<GameObject> _waterVolumes = new List<GameObject>();
        List<Collider> _waterColliders = new List<Collider>();

        void Start()
        {
            if (waterMaterials.Count > 0)
            {
                _initialRenderQueue = waterMaterials[0].renderQueue;
            }
        }

        public void InitWaterVolumes()
        {
            WaterVolume[] waterVolumes = FindObjectsByType<WaterVolume>(FindObjectsSortMode.None);

            for (int i = 0; i < waterVolumes.Length; i++)
            {
                WaterVolume waterVolume = waterVolumes[i];
                _waterVolumes.Add(waterVolume.gameObject);
                if (waterVolume.GetIgnoreForEnergyDetection() == false)
                {
                    // Only these colliders feed IsUnderWater; ignored volumes stay in
                    // _waterVolumes but never count as water for the check.
                    _waterColliders.Add(waterVolume.gameObject.GetComponentInChildren<BoxCollider>());
                }
            }

            StartCoroutine(CheckIfStartToRise(1f));
        }

        System.Collections.IEnumerator CheckIfStartToRise(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            WorldUnitsHandler manager = Managers.GetManager<WorldUnitsHandler>();

            while (true)
            {
                yield return wait;
                // The manager may not exist yet when the coroutine starts, so the lookup is
                // retried on every tick until it succeeds.
                if (manager == null)
                {
                    manager = Managers.GetManager<WorldUnitsHandler>();
                }

                if (manager != null)
                {
                    if (manager.AreUnitsInited())
                    {
                        WorldUnit terraformationUnit = manager.GetUnit(DataConfig.WorldUnitType.Terraformation);

                        if (terraformationUnit != null)
                            hasWaterStartedToRise = terraformationUnit.GetValue() > waterTerraformStage.GetStageStartValue();

                        // StopAllCoroutines ends this loop and any other coroutine running on this
                        // component, and hasWaterStartedToRise is never cleared afterwards.
                        if (hasWaterStartedToRise)
                        {
                            StopAllCoroutines();
                        }
                    }
                }
            }

        }

        public bool IsUnderWater(Vector3 position)
        {
            if (!hasWaterStartedToRise)
                return false;

            for (int i = 0; i < _waterColliders.Count; i++)
            {
                Collider collider = _waterColliders[i];
                if (collider == null || !collider.gameObject.activeInHierarchy)
                    continue;
                // ClosestPoint returns the point itself when it lies inside the collider, so a
                // squared distance below epsilon means the position is inside or on the box.
                if (math.distancesq(collider.ClosestPoint(position), position) < math.EPSILON)
                    return true;
            }
            return false;
        }

        public List<GameObject> GetAllWaterVolumes() { return _waterVolumes; }

        private void Update()
        {
            Camera camera = Camera.main;
            if (camera != null)
            {
                bool underwater = IsUnderWater(camera.transform.position);
                if (_lastUnderwater != underwater)
                {
                    foreach (Material mat in waterMaterials)
                    {
                        // Underwater raises every material one step above the base queue, e.g.
                        // 3000 becomes 3001, which changes its draw order.
                        mat.renderQueue = _initialRenderQueue + (underwater ? +1 : 0);
                    }
                    _lastUnderwater = underwater;
                }
            }
        }

        private void OnDestroy()
        {
            foreach (Material mat in waterMaterials)
            {
                // The materials in this list are shared, so the base queue is written back when
                // this component is destroyed.
                mat.renderQueue = _initialRenderQueue;
            }
        }
    }
}
