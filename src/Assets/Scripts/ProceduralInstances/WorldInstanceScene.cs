/*
 * Holds a world instance scene's authored lists and turns the opened instance data into content.
 * The data's seeded random picks one world variation and, on request, drives wreck and prop
 * generation; the same data then gives a player spawn point. InitSceneVariables must run before
 * GetPlayerSpawnLocation, which reads the data it stores.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldInstanceScene : MonoBehaviour
    {
        public List<GameObject> possibleSpawnLocations;
        public List<GameObject> wreckEntries;
        public List<WorldVariation> worldVariations;
        public WorldInstanceHandler worldInstanceHandler;
        private WorldInstanceData _openedWorldInstanceData;

        /// <summary>
        /// The random state is stored back right after the variation has used it, so later reads of
        /// the instance random continue from there. Wreck seeds and props then draw from the local
        /// struct copy, which is not stored again. Inactive wreck entries are skipped.
        /// </summary>
        public void InitSceneVariables(WorldInstanceData openedWorldInstanceData, bool generateWrecksAndRandomSharedProps)
        {
            _openedWorldInstanceData = openedWorldInstanceData;
            Unity.Mathematics.Random seededRandom = _openedWorldInstanceData.GetInstanceRandom();
            WorldVariation worldVariationSelected = worldVariations[seededRandom.NextInt(0, worldVariations.Count)];
            worldVariationSelected.GenerateThisWorldVariation(ref seededRandom);
            _openedWorldInstanceData.SetInstanceRandom(seededRandom);
            
            if (generateWrecksAndRandomSharedProps) 
            {
                foreach (GameObject wreckEntry in wreckEntries)
                {
                    if (!wreckEntry.activeInHierarchy) {
                        continue;
                    }
                    ProceduralInstancesHandler.Instance.LoadInstance(openedWorldInstanceData.GetSeed(), wreckEntry.transform.position, wreckEntry.transform.rotation, openedWorldInstanceData.GetDifficultyLevel(), seededRandom.NextInt(1, int.MaxValue));
                }
                ProceduralInstancesHandler.Instance.GenerateRandomPropsFromRoot(openedWorldInstanceData.GetSeed(), gameObject, ref seededRandom);
            }
        }

        public GameObject GetPlayerSpawnLocation() 
        {
            var instanceRandom = _openedWorldInstanceData.GetInstanceRandom();
            int spawnLocationIndex = instanceRandom.NextInt(0, possibleSpawnLocations.Count);
            return possibleSpawnLocations[spawnLocationIndex];
        }

    }
}
