/*
 * Asset that tints a list of terrain layers by lerping their diffuseRemapMax between two colors as
 * terraformation advances, and can restore the saved color.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "TerrainLayerEvolutionData", menuName = "Planet Crafter/TerrainLayerEvolutionData", order = 0)]
    public class TerrainLayerEvolutionData : TerraformationEvolutionnerData
    {
        public List<TerrainLayer> terrainLayers;
        public Color startColor;
        public Color stopColor;
        Color originalColor;

        static TerrainVisualsHandler terrainVisualsHandler;

        public override void SetEvolutionnerLerpValue(float lerpValue)
        {
            if (terrainVisualsHandler == null)
            {
                terrainVisualsHandler = Managers.GetManager<TerrainVisualsHandler>();
            }
            if (IsLerpValueTheSameAsBefore(lerpValue))
            {
                return;
            }
            ChangeTerrainsColor(lerpValue);
            // Recorded only after applying, so a repeated value returns early above.
            base.SetEvolutionnerLerpValue(lerpValue);
        }

        void ChangeTerrainsColor(float lerpValue)
        {
            foreach (TerrainLayer terrainLayer in terrainLayers)
            {
                // Every layer gets the same blend; lerpValue 0.5 gives the midpoint of startColor
                // and stopColor.
                terrainLayer.diffuseRemapMax = Color.Lerp(startColor, stopColor, lerpValue);
            }
        }

        public override void SetOriginalValues()
        {
            // Only the first layer's color is saved and a reset writes it to all layers, so the
            // list must not be empty.
            originalColor = terrainLayers[0].diffuseRemapMax;
        }

        public override void ResetToOriginalValues()
        {
            foreach (TerrainLayer terrainLayer in terrainLayers)
            {
                terrainLayer.diffuseRemapMax = originalColor;
            }
        }
    }
}
