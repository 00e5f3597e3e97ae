/*
 * Asset that drives a named float property on a list of materials from terraformation progress,
 * and can restore the saved value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "MaterialEvolutionData", menuName = "Planet Crafter/MaterialEvolutionData", order = 0)]
    public class MaterialEvolutionnerData : TerraformationEvolutionnerData
    {
        public string valueToChangeName;
        public List<Material> materials;
        public float startValue;
        public float stopValue;
        float originalValue;

        public override void SetEvolutionnerLerpValue(float lerpValue)
        {
            if (IsLerpValueTheSameAsBefore(lerpValue))
            {
                return;
            }
            ChangeMaterialValue(lerpValue);
            // The base call records lerpValue, so the next identical value is skipped.
            base.SetEvolutionnerLerpValue(lerpValue);
        }

        void ChangeMaterialValue(float lerpValue)
        {
            // Example: startValue 0, stopValue 2 and lerpValue 0.25 write 0.5 to every material.
            float evolvingValue = Mathf.Lerp(startValue, stopValue, lerpValue);
            SetFloatOnMaterials(evolvingValue);
        }

        void SetFloatOnMaterials(float value)
        {
            foreach (Material material in materials)
            {
                material.SetFloat(valueToChangeName, value);
            }
        }

        public override void SetOriginalValues()
        {
            // Only the first material is sampled, so materials[0] must exist, and a reset writes
            // its value to all of them.
            originalValue = materials[0].GetFloat(valueToChangeName);
        }

        public override void ResetToOriginalValues()
        {
            SetFloatOnMaterials(originalValue);
        }
    }
}
