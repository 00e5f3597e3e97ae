/*
 * Tints a build ghost according to whether its current placement is allowed. Every 0.05 seconds,
 * CheckPlacement asks each BuildConstraint in the children whether it holds, and reduces the
 * answers to one status. Status 0 means blocked, 1 means allowed, and 2 means allowed but shown
 * with the override material. The ghost's material is replaced only when the status changes.
 * GetPositioningStatus exposes the result to the placing code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
public class GhostPlacementChecker : MonoBehaviour
{
    /// <summary>
    /// 0 means blocked, 1 means valid, 2 means allowed with override. Any non-zero value counts as
    /// placeable.
    /// </summary>
    int validityStatus;
    /// <summary>
    /// Starts at 0 to match the bad material applied in Start, so no swap happens while the status
    /// stays 0.
    /// </summary>
    int previousPositioningStatus = 0;

    float checkConstraintsEvery = 0.05f;
    private Material ghostMaterialGood;
    private Material ghostMaterialBad;
    private Material ghostMaterialOverridden;
    private List<BuildConstraint> buildConstraints;
    private ReplaceAllMaterials replaceAllMaterials;

    void Start()
    {
        ghostMaterialGood = Managers.GetManager<VisualsResourcesHandler>().GetGhostMaterial();
        ghostMaterialBad = Managers.GetManager<VisualsResourcesHandler>().GetGhostMaterialError();
        ghostMaterialOverridden = Managers.GetManager<VisualsResourcesHandler>().GetGhostMaterialOverridden();
        replaceAllMaterials = gameObject.AddComponent<ReplaceAllMaterials>();
        replaceAllMaterials.SetMaterialOnAllChildren(ghostMaterialBad);
        // StartCoroutine runs the first check at once, before buildConstraints exists. The null
        // check in CheckPlacement covers that first pass.
        StartCoroutine(CheckPlacementConstraints(checkConstraintsEvery));
        buildConstraints = new List<BuildConstraint>(GetComponentsInChildren<BuildConstraint>());
        CheckPlacement();
    }

    public bool GetPositioningStatus()
    {
        return validityStatus != 0;
    }

    IEnumerator CheckPlacementConstraints(float timeRepeat)
    {
        WaitForSeconds wait = new WaitForSeconds(timeRepeat);
        while (true)
        {
            CheckPlacement();
            yield return wait;
        }
    }

    void CheckPlacement()
    {
        // Starts as valid and downgrades per constraint.
        validityStatus = 1;
        if (buildConstraints != null)
        {
            foreach (BuildConstraint constraint in buildConstraints)
            {
                // A ConstraintNotColliding that still allows placement only lowers the status to
                // 2. Any other failed constraint sets 0 and stops the loop. So 0 wins over 2
                // whatever the order.
                if (!constraint.GetIsRespected())
                {
                    ConstraintNotColliding constraintNotColliding = constraint as ConstraintNotColliding;
                    if (constraintNotColliding != null &&
                        constraintNotColliding.GetStillAllowsButDisplayOverrideMaterial())
                    {
                        validityStatus = 2;
                    }
                    else
                    {
                        validityStatus = 0;
                        break;
                    }
                }
            }
        }

        // Materials are swapped only when the status changes, not on every check.
        if (previousPositioningStatus != validityStatus)
        {
            if (validityStatus == 2)
            {
                replaceAllMaterials.SetMaterialOnAllChildren(ghostMaterialOverridden);
            }
            else if (validityStatus == 1)
            {
                replaceAllMaterials.SetMaterialOnAllChildren(ghostMaterialGood);
            }
            else if (validityStatus == 0)
            {
                replaceAllMaterials.SetMaterialOnAllChildren(ghostMaterialBad);
            }

            previousPositioningStatus = validityStatus;
        }
    }
}
}
