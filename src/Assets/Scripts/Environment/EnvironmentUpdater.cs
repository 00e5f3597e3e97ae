/*
 * Combines a stack of environment layers, each keyed by id, into the final fog, ambient, light,
 * reflection, skybox, planet and hue settings. SetVolumeData inserts or replaces a layer, sorts
 * the stack by ascending priority and enables the component. The next Update blends the layers,
 * pushes only changed values to the scene, then disables itself, so the work happens once per
 * change. InitEnvironmentUpdate must run first to create the blend targets and collect the planet
 * materials.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace SpaceCraft
{
    public class EnvironmentUpdater : MonoBehaviour
    {
        List<EnvironmentVolumeVariables> volumesStack = new List<EnvironmentVolumeVariables>();
        List<Material> planetsMaterials = new List<Material>();
        /// <summary>
        /// Matches planetsMaterials by index and is used to restore the colors on destroy.
        /// </summary>
        List<Color> planetsOriginalColors = new List<Color>();

        public Light mainLight;
        public Material gameSkyBoxMaterial;
        public ReflectionProbeUpdater probeUpdater;
        public Volume globalVolume;
        public VolumeProfile insideVolume;

        public EnvironmentVolumeVariables finalEnvironmentValues;
        /// <summary>
        /// Copy of the last applied values, compared field by field so that unchanged settings are
        /// not rewritten.
        /// </summary>
        public EnvironmentVolumeVariables previousFinalEnvironmentValues;

        ColorAdjustments colorAdjustments;

        /// <summary>
        /// Reused across updates and cleared at the start of each one.
        /// </summary>
        readonly List<int> toRemoveVolumesIndex = new List<int>();

        public void InitEnvironmentUpdate()
        {
            foreach (EnvironmentOtherPlanet o in FindObjectsByType<EnvironmentOtherPlanet>(FindObjectsSortMode.None))
            {
                // sharedMaterial is the asset itself, which is why OnDestroy puts the original
                // color back.
                Material material = o.GetComponent<MeshRenderer>().sharedMaterial;
                planetsMaterials.Add(material);
                planetsOriginalColors.Add(material.GetColor("_SkyblendA"));
            }

            previousFinalEnvironmentValues = ScriptableObject.CreateInstance<EnvironmentVolumeVariables>();
            finalEnvironmentValues = ScriptableObject.CreateInstance<EnvironmentVolumeVariables>();
            // Looks up the ColorAdjustments override used for hue shift and brightness; it stays
            // null if the profile has none.
            globalVolume.GetComponent<Volume>().profile.TryGet(out colorAdjustments);
            SetBrightness(GameOptionsUtility.GameOption.Get<GameOptionsUtility.GeneralOption>().brightness);
        }

        private void Update()
        {
            UpdateFinalSettings();
        }

        public void SetVolumeData(EnvironmentVolumeVariables _env)
        {
            // Unity's overloaded equality is true here once the component is destroyed, so calls
            // that arrive later are ignored.
            if (this == null)
            {
                return;
            }
            SetVolumeDataInStack(_env);
            //Orders by priority
            volumesStack = volumesStack.OrderBy(o => o.priority).ToList();
            enabled = true; //Sends Update
        }

        private void SetVolumeDataInStack(EnvironmentVolumeVariables _env)
        {
            // Entries are matched by id, so an empty id is reported as a critical error and not
            // stored.
            if (_env.id == null || _env.id == "")
            {
                ErrorsHandler.CriticalError($"EnvironmentVolumeVariables set without id, this is not allowed");
                return;
            }
            for (int i = 0; i < volumesStack.Count; i++)
            {
                if (volumesStack[i].id == _env.id)
                {
                    // A matching id replaces the entry in place, keeping one layer per id.
                    volumesStack[i] = _env;
                    return;
                }
            }
            volumesStack.Add(_env);
        }

        private void OnDestroy()
        {
            int j = 0;
            foreach (Material material in planetsMaterials)
            {
                material.SetColor("_SkyblendA", planetsOriginalColors[j]);
                j++;
            }
        }

        void UpdateFinalSettings()
        {
            // Before InitEnvironmentUpdate this returns without disabling the component, so Update
            // keeps calling it until initialization.
            if (finalEnvironmentValues == null)
            {
                return;
            }

            toRemoveVolumesIndex.Clear();
            for (int i = 0; i < volumesStack.Count; i++)
            {
                EnvironmentVolumeVariables current = volumesStack[i];
                if (i == 0) //Un-recommended case, but mandatory for "lowest" item in stack
                {
                    // Blending the base with itself at 0 copies it into the final values, clearing
                    // what earlier updates left there.
                    EnvironmentVolumeLerper.LerpEnvironmentVariables(finalEnvironmentValues, current, current, 0);
                    continue;
                }
                if (current.lerpValue <= 0) //Will not be updated anymore
                {
                    // Removal waits until after the loop so the indices stay valid while it runs.
                    toRemoveVolumesIndex.Add(i);
                    continue;
                }
                // Each later layer is blended over the accumulated result by its own lerpValue in
                // priority order, so higher priorities are applied last.
                EnvironmentVolumeLerper.LerpEnvironmentVariables(finalEnvironmentValues, finalEnvironmentValues, current, current.lerpValue);
            }

            // Each setting is written only when it differs from the last applied value.
            if (previousFinalEnvironmentValues.fogColor != finalEnvironmentValues.fogColor)
            {
                RenderSettings.fogColor = finalEnvironmentValues.fogColor;
            }
            if (previousFinalEnvironmentValues.fogStart != finalEnvironmentValues.fogStart)
            {
                RenderSettings.fogStartDistance = finalEnvironmentValues.fogStart;
            }
            if (previousFinalEnvironmentValues.fogEnd != finalEnvironmentValues.fogEnd)
            {
                RenderSettings.fogEndDistance = finalEnvironmentValues.fogEnd;
            }
            if (previousFinalEnvironmentValues.mainLightColor != finalEnvironmentValues.mainLightColor)
            {
                mainLight.color = finalEnvironmentValues.mainLightColor;
            }
            if (previousFinalEnvironmentValues.mainLightIntensity != finalEnvironmentValues.mainLightIntensity)
            {
                mainLight.intensity = finalEnvironmentValues.mainLightIntensity;
            }
            if (previousFinalEnvironmentValues.skyColor != finalEnvironmentValues.skyColor)
            {
                RenderSettings.ambientSkyColor = finalEnvironmentValues.skyColor;
            }
            if (previousFinalEnvironmentValues.equatorColor != finalEnvironmentValues.equatorColor)
            {
                RenderSettings.ambientEquatorColor = finalEnvironmentValues.equatorColor;
            }
            if (previousFinalEnvironmentValues.groundColor != finalEnvironmentValues.groundColor)
            {
                RenderSettings.ambientGroundColor = finalEnvironmentValues.groundColor;
            }
            if (previousFinalEnvironmentValues.intensityMultiplier != finalEnvironmentValues.intensityMultiplier)
            {
                RenderSettings.reflectionIntensity = finalEnvironmentValues.intensityMultiplier;
            }
            // Material.Lerp with the same material at t 1 copies its properties into the game
            // skybox; this is skipped when the previous horizon color matches.
            if (finalEnvironmentValues.changeSkyBox)
            {
                if (previousFinalEnvironmentValues.skyboxProceduralMaterial != null)
                {
                    if (previousFinalEnvironmentValues.skyboxProceduralMaterial.GetColor("_HorizonColor") != finalEnvironmentValues.skyboxProceduralMaterial.GetColor("_HorizonColor"))
                    {
                        gameSkyBoxMaterial.Lerp(finalEnvironmentValues.skyboxProceduralMaterial, finalEnvironmentValues.skyboxProceduralMaterial, 1);
                    }
                }
                else
                {
                    gameSkyBoxMaterial.Lerp(finalEnvironmentValues.skyboxProceduralMaterial, finalEnvironmentValues.skyboxProceduralMaterial, 1);
                }
            }
            if (previousFinalEnvironmentValues.planetsColor != finalEnvironmentValues.planetsColor)
            {
                foreach (Material material in planetsMaterials)
                {
                    material.SetColor("_SkyblendA", finalEnvironmentValues.planetsColor);
                }
            }
            // hueShift is applied on every pass while changePostProcess is set, with no
            // comparison.
            if (finalEnvironmentValues.changePostProcess)
            {
                colorAdjustments.hueShift.value = finalEnvironmentValues.hueShift;
            }

            // Blending final with itself at 0 copies it into the previous snapshot for the next
            // comparison.
            EnvironmentVolumeLerper.LerpEnvironmentVariables(previousFinalEnvironmentValues, finalEnvironmentValues, finalEnvironmentValues, 0);
            probeUpdater.UpdateProbe(finalEnvironmentValues.skyColor);
            int removed = 0;
            foreach (int toRemoveIndex in toRemoveVolumesIndex)
            {
                // The indices are ascending, so each removal shifts later ones down by one;
                // indices 2 and 4 remove positions 2 and then 3.
                volumesStack.RemoveAt(toRemoveIndex - removed);
                removed++;
            }

            enabled = false; //Stops Update
        }

        public void SetBrightness(float brightnessLevel)
        {
            // colorAdjustments is null until InitEnvironmentUpdate finds it in the global profile.
            if (colorAdjustments!=null)
            {
                colorAdjustments.postExposure.value = brightnessLevel;
            }

            if (insideVolume != null)
            {
                if (insideVolume.TryGet<ColorAdjustments>(out ColorAdjustments GlobalColorAdjustment))
                {
                    // Override also marks the parameter as overridden in the inside profile.
                    GlobalColorAdjustment.postExposure.Override(brightnessLevel);
                }
            }
        }

        public void UpdateProbeSettings()
        {
            probeUpdater.UpdateProbePerfedValues();
        }
    }
}
