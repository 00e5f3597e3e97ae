/*
 * Each LateUpdate casts along the player's aim, up to 60 units and past the common ignored layers,
 * and moves the ghost to the hit point. The placement is respected only when the hit collider's
 * own GameObject has a HomemadeTag in allowedTaggedSurfaces; an empty or null list accepts any
 * surface. When rotateWithRaycastNormal is set, the ghost also tilts to the surface normal.
 */
using System.Collections.Generic;
using UnityEngine;
using static SpaceCraft.ConstructibleGhost;

namespace SpaceCraft
{
    public class ConstraintOnSurfaces : BuildConstraint
    {
#pragma warning disable 0108
        public List<DataConfig.HomemadeTag> allowedTaggedSurfaces;
        public bool rotateWithRaycastNormal;
        PlayerAimController playerAimController;
        GameObject previousGameObjectAimed;
        int distanceHitLimit = 60;
        int layerMask;
        Vector3 previousHitPoint;



        void Start()
        {
            // The inverted mask makes the raycast hit every layer except those listed.
            layerMask = ~LayerMask.GetMask(GameConfig.commonIgnoredLayers);
            base.Start();
        }

        void LateUpdate()
        {
            if (playerAimController == null && gameObject.GetComponent<ConstructibleGhost>() != null)
            {
                playerAimController = gameObject.GetComponent<ConstructibleGhost>().GetPlayerAimController();
            }
            if (playerAimController != null)
            {
                bool found = false;

                if (Physics.Raycast(playerAimController.GetAimRay(), out RaycastHit hit, distanceHitLimit, layerMask))
                {
                    if (hit.transform.gameObject == previousGameObjectAimed)
                    {
                        return;
                    }
                    if (allowedTaggedSurfaces != null && allowedTaggedSurfaces.Count > 0)
                    {
                        if (hit.collider.gameObject.TryGetComponent<HomemadeTag>(out var hTag))
                        {
                            foreach (var tag in allowedTaggedSurfaces)
                            {
                                if (hTag.GetHomemadeTag() == tag)
                                {
                                    found = true;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        found = true;
                    }
                    transform.localPosition = hit.point;
                    if (found)
                    {
                        // Rotation is recomputed only once the hit point has moved more than 0.2
                        // units from the last accepted one.
                        if (rotateWithRaycastNormal && Vector3.Distance(previousHitPoint, hit.point) > 0.2f)
                        {
                            // First removes the current tilt so the ghost's up axis matches world
                            // up, then turns it toward the hit normal expressed in local space.
                            transform.rotation = transform.rotation * Quaternion.FromToRotation(transform.up, Vector3.up);
                            Vector3 inverseTransformDirectionNormal = transform.InverseTransformDirection(hit.normal);
                            transform.localRotation = transform.localRotation * Quaternion.FromToRotation(Vector3.up, inverseTransformDirectionNormal);
                        }
                        // Updated only on accepted surfaces, so rejected hits don't reset the
                        // 0.2-unit test.
                        previousHitPoint = hit.point;
                    }
                }
                // With no hit, the ghost stays where it was and is marked not respected.
                isConstraintRespected = found;
            }
        }
    }
}
