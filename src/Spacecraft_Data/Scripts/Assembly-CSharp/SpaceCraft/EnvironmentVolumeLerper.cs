/*
 * Fills envToModify section by section from envBase. Where envChange's flag for a section is set,
 * the values are blended toward envChange by lerpValue; otherwise they are copied from envBase.
 * The intensity multiplier is written only when its flag is set, so otherwise envToModify keeps
 * whatever value it already held. For skybox, planets and post process, a set flag is also raised
 * on envToModify, and nothing here lowers it again.
 */
using UnityEngine;

namespace SpaceCraft
{
    public static class EnvironmentVolumeLerper 
    {
        public static void LerpEnvironmentVariables(EnvironmentVolumeVariables envToModify, EnvironmentVolumeVariables envBase, EnvironmentVolumeVariables envChange, float lerpValue)
        {
            // Color 
            if (envChange.changeFog && envChange.changeFogColor)
            {
                // Fog color needs both changeFog and changeFogColor.
                envToModify.fogColor = Color.Lerp(envBase.fogColor, envChange.fogColor, lerpValue);
            }
            else
            {
                envToModify.fogColor = envBase.fogColor;
            }

            // distance
            if (!envChange.changeFog)
            {
                envToModify.fogStart = envBase.fogStart;
                envToModify.fogEnd = envBase.fogEnd;
            }
            else if (envChange.onlyChangeFogDistance)
            {
                // Shifts both ends by up to fogChangeDistance: a base of 10–100 with a change of
                // 50 and lerpValue 0.5 gives 35–125.
                envToModify.fogStart = Mathf.Lerp(envBase.fogStart, envBase.fogStart + envChange.fogChangeDistance, lerpValue);
                envToModify.fogEnd = Mathf.Lerp(envBase.fogEnd, envBase.fogEnd + envChange.fogChangeDistance, lerpValue);
            }
            else if(envChange.onlyLimitFogStart)
            {
                // Ignores lerpValue: the start is raised to minFogStart if it is lower, and the
                // end is kept.
                envToModify.fogStart = (envBase.fogStart < envChange.minFogStart) ? envChange.minFogStart : envBase.fogStart;
                envToModify.fogEnd = envBase.fogEnd;
            }
            else
            {
                // Otherwise the range blends toward envChange's own start and end.
                envToModify.fogStart = Mathf.Lerp(envBase.fogStart, envChange.fogStart, lerpValue);
                envToModify.fogEnd = Mathf.Lerp(envBase.fogEnd, envChange.fogEnd, lerpValue);
            }

            // Main light
            if (envChange.changeMainLight)
            {
                envToModify.mainLightColor = Color.Lerp(envBase.mainLightColor, envChange.mainLightColor, lerpValue);
                envToModify.mainLightIntensity =
                    Mathf.Lerp(envBase.mainLightIntensity, envChange.mainLightIntensity, lerpValue);
            }
            else
            {
                envToModify.mainLightColor = envBase.mainLightColor;
                envToModify.mainLightIntensity = envBase.mainLightIntensity;
            }

            // Environment lighting
            if (envChange.changeEnvironmentLighting)
            {
                envToModify.skyColor = Color.Lerp(envBase.skyColor, envChange.skyColor, lerpValue);
                envToModify.equatorColor = Color.Lerp(envBase.equatorColor, envChange.equatorColor, lerpValue);
                envToModify.groundColor = Color.Lerp(envBase.groundColor, envChange.groundColor, lerpValue);
            }
            else
            {
                envToModify.skyColor = envBase.skyColor;
                envToModify.equatorColor = envBase.equatorColor;
                envToModify.groundColor = envBase.groundColor;
            }
            
            // Intensity multiplier
            if(envChange.changeIntensity)
            {
                envToModify.intensityMultiplier = Mathf.Lerp(envBase.intensityMultiplier, envChange.intensityMultiplier, lerpValue);
            }

            // Skybox Procedural material
            if (envChange.changeSkyBox)
            {
                if (envToModify.skyboxProceduralMaterial == null)
                {
                    // The target material is created once from envChange's material and then
                    // reused, so envChange needs a material the first time. Material.Lerp blends
                    // between the base and change materials' properties.
                    envToModify.skyboxProceduralMaterial = new Material(envChange.skyboxProceduralMaterial);
                }
                envToModify.skyboxProceduralMaterial.Lerp(envBase.skyboxProceduralMaterial, envChange.skyboxProceduralMaterial, lerpValue);
                envToModify.changeSkyBox = true;
            }
            else if (envToModify.skyboxProceduralMaterial == null && envBase.skyboxProceduralMaterial != null)
            {
                // Without a change, the target gets its own copy of the base skybox once, so later
                // blends write to that copy rather than to the base material.
                envToModify.skyboxProceduralMaterial = new Material(envBase.skyboxProceduralMaterial);
            }

            // planets color overrider
            if(envChange.changePlanets)
            {
                envToModify.planetsColor = Color.Lerp(envBase.planetsColor, envChange.planetsColor, lerpValue);
                envToModify.changePlanets = true;
            }
            else
            {
                envToModify.planetsColor = envBase.planetsColor;
            }

            if (envChange.changePostProcess)
            {
                envToModify.hueShift = Mathf.Lerp(envBase.hueShift, envChange.hueShift, lerpValue);
                envToModify.changePostProcess = true;
            }
            else
            {
                envToModify.hueShift = envBase.hueShift;
            }
        }
    }
}
