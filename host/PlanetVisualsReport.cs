/*
 * Writes two "[Host]" lines to the given writer from values already set in the scene and its
 * managers. Write formats the environment line from the day-night cycle, the main light,
 * RenderSettings and the global volume. It then builds one planet line from the lake, ice, clouds,
 * water material, each terrain layer and, when present, the space view planet. FindInactive finds
 * objects even when they are inactive, and Rgb shortens colours.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace SpaceCraft.Host
{
    // The report's lines on the planet's looks (nothing is drawn: the values the game set): the environment's light, fog
    // and ambient colours with the day and night value and the post exposure, the lake's water and ice, the clouds, the
    // evolving water material, the terrain layers' moss and the space view's planet colour.
    public static class PlanetVisualsReport
    {
        public static void Write(TextWriter output)
        {
            EnvironmentUpdater environment = Managers.GetManager<EnvironmentUpdater>();
            EnvironmentDayNightCycle dayNight = Managers.GetManager<EnvironmentDayNightCycle>();
            environment.globalVolume.profile.TryGet(out ColorAdjustments adjustments);
            output.WriteLine($"[Host] environment: night {dayNight.GetDayNightLerpValue():0.#}%, sun {Rgb(environment.mainLight.color)} x{environment.mainLight.intensity:0.##}, "
                + $"fog {Rgb(RenderSettings.fogColor)} {RenderSettings.fogStartDistance:0}-{RenderSettings.fogEndDistance:0} m, sky {Rgb(RenderSettings.ambientSkyColor)}, post exposure {adjustments.postExposure.value:0.##}");

            // Inactive objects are included, so a hidden lake or ice is still found and reported
            // as "hidden" through activeSelf.
            GameObject lake = FindInactive<WorldUnitPositioning>("LakeWater");
            GameObject ice = FindInactive<HideDependingOnTerraStage>("LakeIce");
            ParticleSystem clouds = FindInactive<CloudsHandler>("Clouds").GetComponent<ParticleSystem>();
            // sharedMaterial reads the renderer's material asset without creating a per-renderer
            // copy.
            Material water = lake.GetComponentInChildren<MeshRenderer>(true).sharedMaterial;
            string line = $"lake water {(lake.activeSelf ? "at y " + lake.transform.position.y.ToString("0.##") : "hidden")}, ice {(ice.activeSelf ? "shown" : "hidden")}, "
                + $"clouds {clouds.emission.rateOverTime.constant:0.##}/s, water clearness {water.GetFloat("_Clearness"):0.##} (queue {water.renderQueue})";
            TerrainVisualsHandler terrain = Managers.GetManager<TerrainVisualsHandler>();
            for (int i = 0; i < terrain.GetTerrainLayerDataCount(); i++)
            {
                TerrainLayerData layer = terrain.GetTerrainLayerData(i);
                // Appends one entry per layer, e.g. ", Ground moss 30% (0.2,0.5,0.1)".
                line += $", {layer.GetName()} moss {layer.GetColorBaseLerp()}% {Rgb(layer.GetColorBase())}";
            }
            PlanetChanger planet = Object.FindFirstObjectByType<PlanetChanger>(FindObjectsInactive.Include);
            // The space view part is left out when no PlanetChanger or renderer exists.
            if (planet != null && planet.planetRenderer != null)
            {
                line += $", space view planet {Rgb(planet.planetRenderer.sharedMaterial.GetColor(planet.colorPropertyName))}";
            }
            output.WriteLine($"[Host] planet looks: {line}");
        }

        /// <summary>
        /// Returns the first object whose name matches, or null. With FindObjectsSortMode.None the
        /// search order is unspecified, so duplicate names may resolve to any of them.
        /// </summary>
        private static GameObject FindInactive<T>(string name) where T : Component
        {
            foreach (T component in Object.FindObjectsByType<T>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            {
                if (component.name == name)
                {
                    return component.gameObject;
                }
            }
            return null;
        }

        private static string Rgb(Color color)
        {
            // Alpha is dropped. For example, (1, 0.956, 0.5) gives "(1,0.96,0.5)".
            return $"({color.r:0.##},{color.g:0.##},{color.b:0.##})";
        }
    }
}
