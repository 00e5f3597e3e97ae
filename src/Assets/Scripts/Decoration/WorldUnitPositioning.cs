/*
 * Moves, and optionally scales, a decoration between two poses as a world unit goes from one
 * terraform stage to another, and can hide it before or after given stages. Start snaps it to the
 * start pose and registers it with WorldUnitPositioningHandler, which then calls
 * UpdateEvolutionPositioning periodically, and OnDestroy unregisters it. Because the manager calls
 * that method directly, it keeps running while this object is inactive, so a hidden object can
 * reappear.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class WorldUnitPositioning : MonoBehaviour
    {
        public TerraformStage startTerraformStage;
        public TerraformStage endTerraformStage;
        public Vector3 startPosition;
        public Vector3 endPosition;

        [Tooltip("Similar to HideDependingOnTerraStage, but use this if you want to check regularly. Ex : Oceans or Decoys. Use this only when HideDependingOnTerraStage does not apply!")]
        public TerraformStage hideBefore;
        [Tooltip("Similar to HideDependingOnTerraStage, but use this if you want to check regularly. Ex : Oceans or Decoys. Use this only when HideDependingOnTerraStage does not apply!")]
        public TerraformStage hideAfter;

        public bool changeScale;
        public Vector3 startScale;
        public Vector3 endScale;

        static WorldUnitsHandler worldUnitsHandler;

        /// <summary>
        /// Stays false until the first placement, which is applied even when the lerp value is
        /// clamped to 0 or 1.
        /// </summary>
        bool hasMadeFirstInit;

        void Start()
        {
            if (!changeScale)
            {
                startScale = transform.localScale;
                endScale = transform.localScale;
            }
            GoToStart();
            WorldUnitPositioningHandler worldUnitPositionings = Managers.GetManager<WorldUnitPositioningHandler>();
            if (worldUnitPositionings == null)
            {
                return;
            }
            worldUnitPositionings.AddToPositionings(this);
            UpdateEvolutionPositioning();
        }
        public void UpdateEvolutionPositioning()
        {
            if (worldUnitsHandler == null)
            {
                worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            }
            // Nothing changes before units are initialized; the manager calls again later.
            if (worldUnitsHandler == null || !worldUnitsHandler.AreUnitsInited())
            {
                return;
            }
            
            WorldUnit unit = worldUnitsHandler.GetUnit(startTerraformStage.GetWorldUnitType());
            if (unit == null)
            {
                return;
            }
            float unitValue = unit.GetValue();
            // Example: stage start values 1000 and 5000 with a unit value of 3000 give 0.5,
            // halfway between the positions; the unit type comes from startTerraformStage.
            float lerpValue = Mathf.InverseLerp(startTerraformStage.GetStageStartValue(), endTerraformStage.GetStageStartValue(), unitValue);

            // Each visibility check re-enables the object when it passes, and a failing check
            // returns before any move.
            if (hideBefore != null)
            {
                if (unitValue < hideBefore.GetStageStartValue())
                {
                    gameObject.SetActive(false);
                    return;
                }
                gameObject.SetActive(true);
            }
            if (hideAfter != null)
            {
                if (unitValue > hideAfter.GetStageStartValue())
                {
                    gameObject.SetActive(false);
                    return;
                }
                gameObject.SetActive(true);
            }

            // After the first placement, values clamped to 0 or 1 leave the transform where the
            // last in-range update put it.
            if (!hasMadeFirstInit || (lerpValue > 0 && lerpValue < 1))
            {
                transform.position = Vector3.Lerp(startPosition, endPosition, lerpValue);
                if (changeScale)
                {
                    transform.localScale = Vector3.Lerp(startScale, endScale, lerpValue);
                }
                hasMadeFirstInit = true;
            }
        }

        /// <summary>
        /// Position is always set, and scale only when changeScale is on.
        /// </summary>
        public void GoToStart()
        {
            transform.position = startPosition;
            if (changeScale)
            {
                transform.localScale = startScale;
            }
        }

        public void GoToEnd()
        {
            transform.position = endPosition;
            if (changeScale)
            {
                transform.localScale = endScale;
            }
        }

        private void CopyTransformToStartPosition()
        {
            startPosition = transform.position;
        }

        private void CopyTransformToEndPosition()
        {
            endPosition = transform.position;
        }

        private void CopyScaleToStartScale()
        {
            startScale = transform.localScale;
        }

        private void CopyScaleToEndScale()
        {
            endScale = transform.localScale;
        }

        public TerraformStage GetStartTerraStage()
        {
            return startTerraformStage;
        }

        public TerraformStage GetEndTerraStage()
        {
            return endTerraformStage;
        }

        /// <summary>
        /// Unregistering stops the manager from updating a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            WorldUnitPositioningHandler worldUnitPositionings = Managers.GetManager<WorldUnitPositioningHandler>();
            if (worldUnitPositionings == null)
            {
                return;
            }
            worldUnitPositionings.RemoveFromPositionings(this);
        }
    }
}
