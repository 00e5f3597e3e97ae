using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The planet's looks that follow terraformation: the environments that the start blends into (the terraformed planet's
    // and the night's change the fog, the sun and the ambient light), the water's material (the lake wears it, WaterHandler
    // sorts it when the camera is under water) and the planet's evolutionners (the water clears from liquid water to flowers).
    public class PlanetVisualsAssets
    {
        public Material Water { get; private set; }

        public static PlanetVisualsAssets Create(GameAssets assets)
        {
            PlanetVisualsAssets visuals = new PlanetVisualsAssets();
            visuals.Water = new Material(Shader.Find("Standard"));
            visuals.Water.name = "Water";
            visuals.Water.renderQueue = 3000;
            visuals.Water.SetFloat("_Clearness", 0);

            Changing(assets.Planet.envDataEnd, 1.2f, 100, 900);
            Changing(assets.Planet.envDataNight, 0.1f, 20, 300);
            assets.Planet.envDataNight.mainLightColor = new Color(0.3f, 0.3f, 0.5f);

            MaterialEvolutionnerData waterClearing = ScriptableObject.CreateInstance<MaterialEvolutionnerData>();
            waterClearing.name = "WaterClearing";
            waterClearing.startTerraformStage = assets.StageLiquidWater;
            waterClearing.stopTerraformStage = assets.StageFlowers;
            waterClearing.valueToChangeName = "_Clearness";
            waterClearing.materials = new List<Material> { visuals.Water };
            waterClearing.startValue = 0;
            waterClearing.stopValue = 1;
            assets.Planet.evolutionners = new List<TerraformationEvolutionnerData> { waterClearing };
            return visuals;
        }

        private static void Changing(EnvironmentVolumeVariables environment, float sunIntensity, float fogStart, float fogEnd)
        {
            environment.changeFog = true;
            environment.changeFogColor = true;
            environment.changeMainLight = true;
            environment.changeEnvironmentLighting = true;
            environment.mainLightIntensity = sunIntensity;
            environment.fogStart = fogStart;
            environment.fogEnd = fogEnd;
        }
    }
}
