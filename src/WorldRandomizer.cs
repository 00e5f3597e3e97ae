/*
 * Builds a seeded mapping from original to replacement groups and applies it to scene objects and
 * ore veins when mineable randomization is on. Init runs lazily on the first replace request. It
 * adds the two helper components, links them back here, seeds the random generator and fills
 * groupsReplaced. Both helpers then ask GetReplacementForGroup for each group they handle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SpaceCraft
{
    public class WorldRandomizer : MonoBehaviour
    {
        /// <summary>
        /// Each entry is given one group drawn from canBeReplacedBy.
        /// </summary>
        public List<GroupData> toReplace;
        public List<GroupData> canBeReplacedBy;

        /// <summary>
        /// Groups with no entry here have no replacement, and GetReplacementForGroup returns null
        /// for them.
        /// </summary>
        public Dictionary<GroupData, GroupData> groupsReplaced = new Dictionary<GroupData, GroupData>();
        
        private WorldRandomizerWorldObjectFromScene worldRandomizerWorldObjectFromScene;
        private WorldRandomizerOreVeins worldRandomizerOreVeins;
        
        private JsonableGameState currentGameSettings;
        private Unity.Mathematics.Random worldRandomizerRandom;

        /// <summary>
        /// Each call adds another pair of helper components, so the _init flag keeps it to a single
        /// call.
        /// </summary>
        public void Init()
        {
            worldRandomizerWorldObjectFromScene = gameObject.AddComponent<WorldRandomizerWorldObjectFromScene>();
            worldRandomizerOreVeins = gameObject.AddComponent<WorldRandomizerOreVeins>();
            
            worldRandomizerWorldObjectFromScene.SetWorldRandomizer(this);
            worldRandomizerOreVeins.SetWorldRandomizer(this);
            
            currentGameSettings = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings();
            
            worldRandomizerRandom = new Unity.Mathematics.Random();

            uint seed = currentGameSettings.GetWorldSeed();
            // A zero seed is replaced by the current clock ticks cast to uint, so that world gets
            // a different mapping each run.
            if (seed == 0)
            {
                seed = (uint)DateTime.Now.Ticks;
            }
            
            worldRandomizerRandom.InitState(seed);

            // A working copy is used so picks can be removed without changing the configured list.
            var canBeReplacedBySaveList = new List<GroupData>(canBeReplacedBy);

            if (currentGameSettings.GetRandomizeMineables())
            {
                // Groups are drawn without repeats until the pool runs out, and then the pool is
                // refilled. With three groups to replace and pool [A, B], the first pick is from
                // two, the second from the one left, and the third from the refilled two. The same
                // seed and list order give the same mapping.
                foreach (var t in toReplace)
                {
                    int randomIndex = worldRandomizerRandom.NextInt(0, canBeReplacedBySaveList.Count); //Pick random index   
                    // If toReplace holds the same group twice, the later pick overwrites the
                    // earlier one.
                    groupsReplaced[t] = canBeReplacedBySaveList[randomIndex]; //Get object at randomIndex
                    canBeReplacedBySaveList.RemoveAt(randomIndex);
                    if (canBeReplacedBySaveList.Count == 0)
                    {
                        canBeReplacedBySaveList = new List<GroupData>(canBeReplacedBy);
                    }
                }
            }
            _init = true;
        }

        bool _init = false;
        /// <summary>
        /// Returns false without replacing anything when randomization is off.
        /// </summary>
        public bool ReplaceWorldObjectFromScene(WorldObjectFromScene _worldObjectFromScene)
        {
            if (!_init)
            {
                Init();
            }
            if (!currentGameSettings.GetRandomizeMineables()) return false;
            return worldRandomizerWorldObjectFromScene.ReplaceWorldObjectFromScene(_worldObjectFromScene);
        }
        
        public void ReplaceOreVein(MachineGenerationGroupVein _machineGenerationGroupVein)
        {
            if (!_init)
            {
                Init();
            }
            if (!currentGameSettings.GetRandomizeMineables()) return;
            worldRandomizerOreVeins.ReplaceOreVein(_machineGenerationGroupVein);
        }

        public GroupData GetReplacementForGroup(GroupData _groupData)
        {
            // TryGetValue leaves the result null when the group has no mapping.
            groupsReplaced.TryGetValue(_groupData, out GroupData groupReplacement);
            return groupReplacement;
        }
    }
}
