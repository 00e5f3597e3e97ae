/*
 * Tracks whether the player stands on the ground and what kind of surface is underneath, using
 * downward raycasts on a timer rather than every frame. Start builds a layer mask and starts a
 * coroutine that calls UpdateGroundRelation every 0.2 seconds. That method does nothing while the
 * transform is still. Otherwise one long ray sets the grounded, terrain, distance and hit point
 * fields. Only when grounded on a non-terrain surface does a short ray classify the surface by its
 * renderer's material names. Other components read the results through the getters, so values can
 * trail movement by up to one polling interval.
 */
using System.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// This class will represent the relation of the player with the ground.
    /// By surface, or material.
    /// </summary>
    public class PlayerGroundRelation : MonoBehaviour
    {
        private bool isGrounded = true;
        private bool isOnTerrain = false;
        private bool isOnMetal = false;
        private bool isOnRocks = false;
        private bool isOnWood = false;
        /// <summary>
        /// Hit distances under 0.85 count as grounded; e.g. a hit 0.6 below the origin gives
        /// grounded, 1.2 does not.
        /// </summary>
        private float consideredGroundedDistance = 0.85f;
        private float groundDistance = 0;
        private Vector3 groundHit = Vector3.zero;
        /// <summary>
        /// Static, so every instance shares this buffer for the short material raycast;
        /// RaycastNonAlloc drops any hits beyond its 1024 slots.
        /// </summary>
        private static RaycastHit[] _castBuffer = new RaycastHit[1024];
        /// <summary>
        /// Position the last check ran from, used to skip checks while the player stands still.
        /// </summary>
        private Vector3 previousPosition = Vector3.zero;
        private int _ignoredLayerMasks;

        private void Start()
        {
            // Inverted mask: the long ray hits every layer except the common ignored ones.
            _ignoredLayerMasks = ~LayerMask.GetMask(GameConfig.commonIgnoredLayers);
            StartCoroutine(UpdateGroundRelationCoroutine(0.2f));
        }

        private IEnumerator UpdateGroundRelationCoroutine(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                UpdateGroundRelation();

                yield return wait;
            }
        }

        private void UpdateGroundRelation()
        {
            Vector3 origin = transform.position;
            // A squared distance below this tiny threshold keeps the previous results without
            // casting a ray.
            if (math.distancesq(origin, previousPosition) < 1.1920929e-07f)
            {
                return;
            }
            previousPosition = origin;

            Ray ray = new Ray(origin, Vector3.down);

            // The 2000-unit ray keeps groundDistance and groundHit updated far beyond the grounded
            // range.
            if (Physics.Raycast(ray, out RaycastHit hit, 2000f, _ignoredLayerMasks))
            {
                isGrounded = hit.distance < consideredGroundedDistance;
                // Check if we are on terrain.
                isOnTerrain = hit.collider.gameObject.GetComponent<Terrain>() != null;
                // Update things
                groundDistance = hit.distance;
                groundHit = hit.point;
            }

            // Reset values.
            isOnMetal = false;
            isOnRocks = false;
            isOnWood = false;

            // Material flags only apply to grounded, non-terrain surfaces, so they stay false
            // otherwise.
            if (!isGrounded || isOnTerrain)
            {
                return;
            }

            // Calculate material multiple.
            int castCount = Physics.RaycastNonAlloc(ray, _castBuffer, .25f);
            // The 0.25 ray has no layer mask, so it can hit colliders the long ray skipped. For
            // each hit, metal is checked before rocks and then wood. The first matching hit ends
            // the scan, and RaycastNonAlloc does not sort hits by distance.
            for (int i = 0; i < castCount; i++)
            {
                RaycastHit obj = _castBuffer[i];
                if (IsOnMetal(obj.collider.gameObject))
                {
                    isOnMetal = true;
                    return;
                }
                else if (HasStringInMaterialName(obj.collider.gameObject, "Material_"))
                {
                    isOnRocks = true;
                    return;
                }
                else if (HasStringInMaterialName(obj.collider.gameObject, "Wood"))
                {
                    isOnWood = true;
                    return;
                }
            }
        }

        public bool GetIsGrounded()
        {
            return isGrounded;
        }
        public bool GetIsOnTerrain()
        {
            return isOnTerrain;
        }
        public bool GetIsOnMetal()
        {
            return isOnMetal;
        }
        public bool GetIsOnWood()
        {
            return isOnWood;
        }
        public bool GetIsOnRocks()
        {
            return isOnRocks;
        }
        public float GetGroundDistance()
        {
            return groundDistance;
        }
        public Vector3 GetGroundHit()
        {
            return groundHit;
        }

        /// <summary>
        /// Checks only the first MeshRenderer found on the object or its children. Returns true if
        /// any non-null shared material name contains the text; an object without a renderer never
        /// matches.
        /// </summary>
        static bool HasStringInMaterialName(GameObject gameObject, string stringToFindInMaterialName)
        {
            MeshRenderer mr = gameObject.GetComponentInChildren<MeshRenderer>();
            if (mr == null)
            {
                return false;
            }

            for (int i = 0; i < mr.sharedMaterials.Length; i++)
            {
                if (mr.sharedMaterials[i] == null)
                {
                    continue;
                }
                if (mr.sharedMaterials[i].name.Contains(stringToFindInMaterialName))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Metal means a material name containing the wall atlas prefix; larvae spawning also uses
        /// this to reject surfaces.
        /// </summary>
        static public bool IsOnMetal(GameObject gameObject)
        {
            return HasStringInMaterialName(gameObject, "Wall_Atlas_");
        }
    }
}
