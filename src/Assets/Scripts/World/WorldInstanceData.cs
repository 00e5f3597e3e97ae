/*
 * Holds the parameters of one generated world instance and registers how Netcode sends it. Before
 * the first scene loads, the static extension class hooks its write, read and duplicate methods
 * into UserNetworkVariableSerialization, so a NetworkVariable of WorldInstanceData can carry one.
 * WriteValueSafe sends the seed, time left, scene name, loot level and difficulty, then the
 * ingredient count and each ingredient's group hash. ReadValueSafe must consume exactly those
 * fields in that order. A seed of 0 on the wire stands for a null instance, which works because
 * generated seeds start at 1.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SpaceCraft
{
    [GenerateSerializationForType(typeof(WorldInstanceData))]
    public static class WorldInstanceDataSerializationExtensions
    {
        /// <summary>
        /// Runs before scene objects load, so the hooks are in place ahead of any scene's network
        /// objects.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeMethodLoad()
        {
            UserNetworkVariableSerialization<WorldInstanceData>.WriteValue = WriteValueSafe;
            UserNetworkVariableSerialization<WorldInstanceData>.ReadValue = ReadValueSafe;
            UserNetworkVariableSerialization<WorldInstanceData>.DuplicateValue = DuplicateValueSafe;
        }
        public static void ReadValueSafe(this FastBufferReader reader, out WorldInstanceData data)
        {
            // The seed is read first because it doubles as the null flag: 0 means the writer sent
            // nothing more, so no further fields are read.
            reader.ReadValueSafe(out int seed);
            if (seed == 0) {
                data = null;
                return;
            }
            reader.ReadValueSafe(out int timeLeft);
            reader.ReadValueSafe(out string sceneName);
            reader.ReadValueSafe(out int lootRarirityLevel);
            reader.ReadValueSafe(out int difficultyLevel);

            reader.ReadValueSafe(out int size); // number of ingredients in the recipe
            List<GroupDataItem> recipeItems = new List<GroupDataItem>(size);
            // Each ingredient arrives as its group's stable hash and is resolved again through
            // GroupsHandler. Repeated hashes are kept, so two of the same item stay two entries.
            for (int i = 0; i < size; i++) {
                reader.ReadValueSafe(out int groupStableHashCode);
                recipeItems.Add(GroupsHandler.GetGroupFromHash(groupStableHashCode).GetGroupData() as GroupDataItem);
            }
                
            // The constructor reseeds the instance random from the seed, so a received copy starts
            // its random sequence afresh rather than from the sender's current state. loadedFromDb
            // takes its default.
            data = new WorldInstanceData(sceneName, seed, timeLeft, new Recipe(recipeItems), lootRarirityLevel, difficultyLevel);
        }

        public static void WriteValueSafe(this FastBufferWriter writer, in WorldInstanceData data)
        {
            if (data == null) {
                // A lone 0 seed is the null marker that ReadValueSafe checks for.
                int isNull = 0;
                writer.WriteValueSafe(in isNull);
                return;
            }
            int valueSafe = data.GetSeed();
            writer.WriteValueSafe(in valueSafe);
            valueSafe = data.GetTimeLeft();
            writer.WriteValueSafe(in valueSafe);
            writer.WriteValueSafe(data.GetSceneName());
            valueSafe = data.GetLootRarirityLevel();
            writer.WriteValueSafe(in valueSafe);
            valueSafe = data.GetDifficultyLevel();
            writer.WriteValueSafe(in valueSafe);
            // The count goes before the hashes so the reader can size its list and knows how many
            // ints follow.
            valueSafe = data.GetRecipe().GetIngredientsGroupInRecipe().Count;
            writer.WriteValueSafe(in valueSafe);
            foreach (Group group in data.GetRecipe().GetIngredientsGroupInRecipe())
            {
                valueSafe = group.stableHashCode;
                writer.WriteValueSafe(in valueSafe);
            }
        }

        public static void DuplicateValueSafe(in WorldInstanceData value, ref WorldInstanceData duplicatedValue)
        {
            if (value == null)
            {
                duplicatedValue = null;
                return;
            }
            
            // Builds a new object from the same values and the same Recipe instance. The random is
            // reseeded from the seed, and loadedFromDb takes its default.
            duplicatedValue = new (value.GetSceneName(), value.GetSeed(), value.GetTimeLeft(), value.GetRecipe(), value.GetLootRarirityLevel(), value.GetDifficultyLevel());
        }
    }

    /// <summary>
    /// Holds one world's parameters. After construction, only the time left, the random state and
    /// the cached seed label change.
    /// </summary>
    public class WorldInstanceData : IEquatable<WorldInstanceData> {
        private int _seed;
        private int _timeLeft;
        private string _sceneName;
        private Recipe _recipe;
        private int _lootRarityLevel;
        private int _difficultyLevel;
        
        /// <summary>
        /// Unity.Mathematics.Random is a struct, so GetInstanceRandom hands out a copy. Draws made
        /// on that copy only persist if the caller passes it back through SetInstanceRandom.
        /// </summary>
        Unity.Mathematics.Random _instanceRandom;
        
        bool _loadedFromDb;
        string _seedLabel = null;

        public WorldInstanceData(string sceneName, int seed, int timeLeft, Recipe recipe, int lootRarityLevel, int difficultyLevel, bool loadedFromDb = false) {
            _sceneName = sceneName;
            _seed = seed;
            _instanceRandom = new Unity.Mathematics.Random((uint)seed);
            _timeLeft = timeLeft;
            _recipe = recipe;
            _difficultyLevel = difficultyLevel;
            _lootRarityLevel = lootRarityLevel;
            _loadedFromDb = loadedFromDb;
        }

        public string GetSceneName() {
            return _sceneName;
        }
        
        public int GetSeed() {
            return _seed;
        }
        
        public string GetSeedLabel() {
            // Formats the seed once and caches it; for example, seed 482 gives "482" on every
            // later call.
            if (string.IsNullOrEmpty(_seedLabel)) {
                _seedLabel = _seed.ToString();
            }

            return _seedLabel;
        }

        public int GetTimeLeft() {
            return _timeLeft;
        }
        
        public Recipe GetRecipe() {
            return _recipe;
        }
        
        public int GetLootRarirityLevel() {
            return _lootRarityLevel;
        }
        
        public int GetDifficultyLevel() {
            return _difficultyLevel;
        }
        
        public void SetTimeLeft(int newTimeLeft) {
            // Clamps at zero: setting -30 stores 0.
            _timeLeft = math.max(0, newTimeLeft);
        }

        public Unity.Mathematics.Random GetInstanceRandom() {
            return _instanceRandom;
        }
        
        public void SetInstanceRandom(Unity.Mathematics.Random random) {
            _instanceRandom = random;
        }

        public bool GetLoadedFromDb() {
            return _loadedFromDb;
        }

        /// <summary>
        /// Equality is by seed alone, so two instances with the same seed but different time left
        /// or scene count as equal.
        /// </summary>
        public bool Equals(WorldInstanceData other)
        {
            return other._seed == _seed;
        }
    }
}
