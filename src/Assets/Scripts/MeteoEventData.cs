/*
 * Holds one weather event's settings as an asset created from the editor menu: environment volume,
 * duration, looping audio, rain emission, wetness, the terraform stages that bound when the event
 * may start, and asteroid event data.
 */
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "MeteoEventData", menuName = "Planet Crafter/MeteoEventData", order = 0)]
    public class MeteoEventData : ScriptableObject
    {
        public EnvironmentVolumeVariables environmentVolume;

        [Header("Data")] [Tooltip("In seconds")]
        public float duration;

        public AudioClip meteoAudioLoop;

        [Header("Rain")] public int rainEmission;
        [Tooltip("From 0 to 1")] public float wetness;

        [Tooltip("Event can start after TerraformStage startvalue")]
        public TerraformStage startTerraformStage;
        [Tooltip("Event wont start after TerraformStage startvalue")]
        public TerraformStage stopTerraformStage;

        [Header("Asteroids")]
        public AsteroidEventData asteroidEventData;


        #region Setter getter

        /// <summary>
        /// Only the two stage fields have getters; the other fields are reached through their
        /// public access.
        /// </summary>
        public TerraformStage GetMeteoStartTerraformStage()
        {
            return startTerraformStage;
        }

        public TerraformStage GetMeteoStopTerraformStage()
        {
            return stopTerraformStage;
        }

        #endregion
    }
}
