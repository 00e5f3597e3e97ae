using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The planet's looks that follow terraformation. Among the game scene's managers: the day and night pace, the water's
    // material and the handler that moves objects by stage. In the planet scene: a lake whose water shows from the liquid
    // water stage and rises until the moss stage (WorldUnitPositioning), the ice that lies there until liquid water
    // (HideDependingOnTerraStage), and the clouds that grow from the clouds stage to the rain (CloudsHandler).
    public static class PlanetVisualsBuilder
    {
        public static readonly Vector3 LakeCenter = new Vector3(560, 0, 500);

        public static void AddToManagers(GameObject managers, GameAssets assets)
        {
            managers.AddComponent<WorldUnitPositioningHandler>();
            EnvironmentDayNightCycle dayNight = managers.GetComponent<EnvironmentDayNightCycle>();
            dayNight.fullDayStayTime = 2;
            dayNight.nightFallSpeed = 0.5f;
            managers.GetComponent<WaterHandler>().waterMaterials = new List<Material> { assets.Visuals.Water };
        }

        public static void BuildPlanetObjects(GameAssets assets)
        {
            GameObject lake = new GameObject("LakeWater");
            lake.layer = LayerMask.NameToLayer(GameConfig.layerWaterName);
            lake.AddComponent<WaterVolume>();
            GameObject water = WorldPrefabs.AddModel(lake, new Vector3(40, 10, 40));
            water.GetComponent<MeshRenderer>().sharedMaterial = assets.Visuals.Water;
            BoxCollider volume = water.AddComponent<BoxCollider>();
            volume.isTrigger = true;
            volume.size = new Vector3(40, 10, 40);
            volume.center = new Vector3(0, 5, 0);
            WorldUnitPositioning rising = lake.AddComponent<WorldUnitPositioning>();
            rising.startTerraformStage = assets.StageLiquidWater;
            rising.endTerraformStage = assets.StageMoss;
            rising.startPosition = LakeCenter + new Vector3(0, 5, 0);
            rising.endPosition = LakeCenter + new Vector3(0, 14, 0);
            rising.hideBefore = assets.StageLiquidWater;

            GameObject ice = new GameObject("LakeIce");
            ice.transform.position = LakeCenter + new Vector3(0, PlanetSceneBuilder.GroundHeight, 0);
            WorldPrefabs.AddModel(ice, new Vector3(40, 0.5f, 40));
            HideDependingOnTerraStage melting = ice.AddComponent<HideDependingOnTerraStage>();
            melting.hideIfGreater = true;
            melting.terraformStage = assets.StageLiquidWater;

            GameObject sky = new GameObject("Clouds");
            sky.transform.position = new Vector3(500, 400, 500);
            CloudsHandler clouds = sky.AddComponent<CloudsHandler>();
            clouds.startCloudsTerraStage = assets.TerraformStages.Find(stage => stage.GetTerraId() == "Clouds");
            clouds.fullCloudsTerraStage = assets.StageRainStart;
            clouds.cloudsParticles = new List<ParticleSystem> { sky.AddComponent<ParticleSystem>() };
        }
    }
}
