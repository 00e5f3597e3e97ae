/*
 * Turns a seed into a full world-instance description, deterministically.
 * GenerateRandomWorldSeedAndTime picks a fresh seed and duration from Unity's global random.
 * GetWorldInstanceDataViaSeed then seeds a single Unity.Mathematics.Random with that seed and
 * draws, in fixed order, the loot level, difficulty, recipe and scene name, so the same seed
 * rebuilds the same world. The ScriptableObject supplies the scene-name lists by rarity and the
 * base and rare ingredient pools that the draws index into.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "WorldInstanceGeneratorData", menuName = "Planet Crafter/WorldInstanceGeneratorData", order = 0)]
    public class WorldInstanceGeneratorData : ScriptableObject {
        [HideInInspector]public List<string> instanceSceneNamesCommon = new List<string>();
        [HideInInspector]public List<string> instanceSceneNamesUnCommon = new List<string>();
        [HideInInspector]public List<string> instanceSceneNamesRare = new List<string>();
        
        public List<GroupDataItem> basePossibleIngredients;
        public List<GroupDataItem> rarePossibleIngredients;
    }
    
    public class WorldInstanceGenerator : MonoBehaviour {
        public WorldInstanceGeneratorData instanceScenesData;
        private float _chanceUnCommon = 40f;
        private float _chanceRare = 25f;
        private int _maxLootRarityLevel = 5;
        private int _maxDifficultyLevel = 3;
        private int _minIngredientsInRecipe = 3;

        private int _minTimeInMinutes = 15;
        private int _maxTimeInMinutes = 35;
        
        public (int seed, int timeLeft) GenerateRandomWorldSeedAndTime() {
            // Int Range excludes its max: the seed runs from 1 to int.MaxValue-1, never 0 (the
            // null marker in network serialization), and the time runs from 900 to 2099 seconds.
            return (UnityEngine.Random.Range(1, int.MaxValue), UnityEngine.Random.Range(_minTimeInMinutes * 60, _maxTimeInMinutes * 60));
        }

        public WorldInstanceData GetWorldInstanceDataViaSeed(int worldInstanceSeed, int duration, bool loadedFromDb = false) {
            var instanceRandom = new Unity.Mathematics.Random((uint)worldInstanceSeed);
            // Loot level is 0 to 4, since NextInt's upper bound is exclusive.
            int lootRarityLevel = instanceRandom.NextInt(0, _maxLootRarityLevel);
            // Loot 3 or 4 exceeds 2.5, lifting the minimum difficulty to 1 (range 1 to 2); lower
            // loot allows 0 to 2. Reordering any draw here shifts every later draw and changes
            // what an existing seed produces.
            int difficultyLevel = instanceRandom.NextInt( lootRarityLevel > (_maxLootRarityLevel*0.5f) ? 1 : 0, _maxDifficultyLevel);  //easiest difficulty only at halfloot
            var recipe = CreateRecipe(ref instanceRandom, lootRarityLevel);
            return new WorldInstanceData(GetRandomInstanceSceneName(ref instanceRandom), worldInstanceSeed, duration, recipe, lootRarityLevel, difficultyLevel, loadedFromDb);
        }

        string GetRandomInstanceSceneName(ref Unity.Mathematics.Random instanceRandom) {
            // Dice runs 0 to 99: below 25 picks rare (25%), 25 to 39 uncommon (15%), the rest
            // common (60%). The list chosen must hold at least one name.
            int diceRoll = instanceRandom.NextInt(0, 100); 
            string chosenName = null;
            if (diceRoll < _chanceRare)
            {
                chosenName = instanceScenesData.instanceSceneNamesRare[instanceRandom.NextInt( 0, instanceScenesData.instanceSceneNamesRare.Count)];
            }
            else if (diceRoll < _chanceUnCommon)
            {
                chosenName = instanceScenesData.instanceSceneNamesUnCommon[ instanceRandom.NextInt( 0, instanceScenesData.instanceSceneNamesUnCommon.Count)];
            }
            else
            {
                chosenName = instanceScenesData.instanceSceneNamesCommon[instanceRandom.NextInt( 0, instanceScenesData.instanceSceneNamesCommon.Count)];
            }

            return chosenName;
        }
        
        Recipe CreateRecipe(ref Unity.Mathematics.Random instanceRandom, int lootRarityLevel) {
            // The exclusive upper bound grows with loot: loot 4 gives NextInt(3, 5), so 3 or 4
            // base ingredients.
            int ingredientsCount = instanceRandom.NextInt(_minIngredientsInRecipe, _minIngredientsInRecipe + (lootRarityLevel /2));
            List<GroupDataItem> recipeItems = new List<GroupDataItem>();
            for (int i = 0; i < ingredientsCount; i++)
            {
                recipeItems.Add(instanceScenesData.basePossibleIngredients[instanceRandom.NextInt(0, instanceScenesData.basePossibleIngredients.Count)]);
            }
            // Adds loot + 1 rare ingredients, e.g. loot 2 adds 3; loot 0 adds none. Picks are with
            // replacement, so repeats can occur.
            if (lootRarityLevel > 0) {
                for (int i = 0, rareCount = 1; i < lootRarityLevel + rareCount; i++) {
                    recipeItems.Add(instanceScenesData.rarePossibleIngredients[instanceRandom.NextInt(0, instanceScenesData.rarePossibleIngredients.Count)]);
                }
            }

            // Orders ingredients by id, highest first.
            recipeItems.Sort(new Comparison<GroupDataItem>((x, y) => y.id.CompareTo(x.id)));
            return new Recipe(recipeItems);
        }
    }
}
