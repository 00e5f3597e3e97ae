/*
 * Set of environment settings edited as an asset and read by EnvironmentVolumeLerper, where each
 * change flag decides whether the values under it are blended toward this set or taken from the
 * base. EnvironmentVolume clones one per volume and fills lerpValue and id at runtime.
 */
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "EnvironmentVolumeVariables", menuName = "Planet Crafter/EnvironmentVolumeVariables", order = 0)]
    public class EnvironmentVolumeVariables : ScriptableObject
    {
        [Header("Priority")]
        public float priority;

        [Header("Main Light")]
        public bool changeMainLight;
        public Color mainLightColor;
        public float mainLightIntensity;

        [Header("Fog")]
        public bool changeFog;

        [Header("Fog Colors")]
        public bool changeFogColor;
        public Color fogColor;

        [Header("Fog Increase")]
        [Tooltip("if checked, the fog will only be increase by fogStartIncrease value")]
        public bool onlyChangeFogDistance;
        public float fogChangeDistance; 
        
        public bool onlyLimitFogStart;
        public float minFogStart;

        [Header("Fog Range")]
        public float fogStart;
        public float fogEnd;

        [Header("Environement")]
        [Header("Environement Skybox")]
        public bool changeSkyBox;
        public Material skyboxProceduralMaterial;

        [Header("Environement Lighting")]
        public bool changeEnvironmentLighting;
        [ColorUsage(true, true)]
        public Color skyColor;
        [ColorUsage(true, true)]
        public Color equatorColor;
        [ColorUsage(true, true)]
        public Color groundColor;

        [Header("Intensity multiplier")]
        public bool changeIntensity;
        public float intensityMultiplier;

        [Header("Planets")]
        public bool changePlanets;
        public Color planetsColor;

        [Header("Post Process Volume")]
        public bool changePostProcess;
        public float hueShift;

        // Other
        public float lerpValue;
        /// <summary>
        /// Set per volume to "Volume-" plus the component's instance id.
        /// </summary>
        public string id;
    }
}
