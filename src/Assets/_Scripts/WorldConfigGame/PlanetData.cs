/*
 * Asset describing one playable planet. It holds the planet's id and scene, the store identifiers
 * checked for ownership, and per-planet content such as weather events, loot stages, music,
 * genetic traits, tutorial steps, environment settings, story events, animals and named groups of
 * spawn positions. The getters return the serialized fields directly, so callers receive the same
 * list instances, and changes they make alter the loaded asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "PlanetData", menuName = "Planet Crafter/PlanetData", order = 0)]
    public class PlanetData : ScriptableObject
    {
        public string id;
        /// <summary>
        /// Store identifiers used by PlanetList to decide ownership. A steamAppId of 0 marks a
        /// planet as always owned.
        /// </summary>
        public uint steamAppId;
        public ulong gogProductId;
        public string sceneName;
        /// <summary>
        /// PlanetList counts a planet as available in the build only when this is set.
        /// </summary>
        public bool showInBuild;
        [Tooltip("Meteo events for this planet")]
        public List<MeteoEventData> meteoEvents;
        [Tooltip("Loot stages for this planet")]
        public List<InventoryLootStage> lootTerraStages;
        [Tooltip("Evolutionners for this planet")]
        public List<TerraformationEvolutionnerData> evolutionners;
        [Tooltip("Music Tracks for this planet")]
        public List<MusicData> musicTracks;
        public bool disableMusicsSectorsLimitations = false;
        [Tooltip("Genetics traits that can be extracted on this Planet")]
        public List<GeneticTraitData> availableGeneticTraits;
        [Tooltip("Tutorial steps")]
        public List<TutorialStep> tutorialSteps;
        public GameObject planetSpaceViewPrefab;
        public EnvironmentVolumeVariables envDataStart;
        public EnvironmentVolumeVariables envDataEnd;
        public EnvironmentVolumeVariables envDataNight;
        public List<TerrainLayer> layersToMoss;
        public List<Color> mossPotentialColors;
        [Tooltip("List of spawn positions for this Planet")]
        public SpawnPositions[] spawnPositions;
        [Tooltip("Events that can be triggered randomly")]
        public List<StoryEventData> availableStoryEvents;
        [Tooltip("Events that wont trigger randomly")]
        public List<StoryEventData> manualStoryEvents;
        [Tooltip("Animals available on this planet")]
        public List<AnimalDefinition> animals;


        public string GetPlanetId()
        {
            return id;
        }
        
        public string GetPlanetSceneName()
        {
            return sceneName;
        }

        public List<MeteoEventData> GetPlanetMeteoEvents()
        {
            return meteoEvents;
        }

        public List<InventoryLootStage> GetPlanetLootStages()
        {
            return lootTerraStages;
        }

        public List<TerraformationEvolutionnerData> GetPlanetEvolutionners()
        {
            return evolutionners;
        }

        public List<MusicData> GetPlanetMusicTracks()
        {
            return musicTracks;
        }

        public List<GeneticTraitData> GetAvailableGeneticsTraits()
        {
            return availableGeneticTraits;
        }

        public List<TutorialStep> GetTutorialSteps()
        {
            return tutorialSteps;
        }

        public EnvironmentVolumeVariables GetEnvDataStart()
        {
            return envDataStart;
        }

        public EnvironmentVolumeVariables GetEnvDataEnd()
        {
            return envDataEnd;
        }

        public EnvironmentVolumeVariables GetEnvDataNight()
        {
            return envDataNight;
        }

        public List<TerrainLayer> GetTerrainLayersToMoss()
        {
            return layersToMoss;
        }

        public List<Color> GetMossPotentialColors()
        {
            return mossPotentialColors;
        }

        public GameObject GetPlanetSpaceView()
        {
            return planetSpaceViewPrefab;
        }

        /// <summary>
        /// Uses an ordinal, case-sensitive comparison. An unknown id returns 0, the same as the
        /// first entry, so callers cannot tell a miss from a match on index 0.
        /// </summary>
        public int GetSpawnPositionIndex(string spawnId)
        {
            for (int i = 0; i < this.spawnPositions.Length; i++)
            {
                if (string.CompareOrdinal(this.spawnPositions[i].id, spawnId) == 0)
                {
                    return i;
                }
            }
            return 0;
        }

        [Serializable]
        public class SpawnPositions
        {
            public string id;
            public List<PositionAndRotation> positions;

            /// <summary>
            /// Returns the id, so the entry shows by name wherever it is converted to text.
            /// </summary>
            public override string ToString()
            {
                return this.id;
            }
        }

        [Serializable]
        public class AnimalDefinition
        {
            public int id;
            public GameObject prefab;
        }
    }
}
