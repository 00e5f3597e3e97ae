/*
 * Draws a random loot group for one terraform stage from five rarity tiers. An optional multiplier
 * shifts the odds toward rarer tiers. A draw is repeated until its group is found in
 * GroupsHandler's list, or until an empty tier yields null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "InventoryLootStage", menuName = "Planet Crafter/InventoryLootStage", order = 0)]
    public class InventoryLootStage : ScriptableObject
    {
        public TerraformStage terraStage;
        public List<GroupData> commonItems;
        public List<GroupData> unCommonItems;
        public List<GroupData> rareItems;
        public List<GroupData> veryRareItems;
        public List<GroupData> ultraRareItems;

        /// <summary>
        /// The thresholds are cumulative upper bounds on a 0 to 100 roll. Unboosted, ultra rare is
        /// below 2.5 (2.5%), very rare is 2.5 to 8 (5.5%), rare is 8 to 25 (17%), uncommon is 25 to
        /// 40 (15%) and common is the remaining 60%.
        /// </summary>
        private float chanceUnCommon = 40;
        private float chanceRare = 25;
        private float chanceVeryRare = 8;
        private float chanceUltraRare = 2.5f;

        /// <summary>
        /// When boosted, 9 becomes an effective divisor of 3 in GetLootImplementation.
        /// </summary>
        private int defaultBoostedMultiplier = 9;

        public TerraformStage GetTerraformStage()
        {
            return terraStage;
        }

        /// <summary>
        /// Return the group loot chanced by the _isBoosted
        /// </summary>
        /// <param name="_isBoosted"></param> if is true, multiplier is 9 else 1
        /// <returns></returns>
        public GroupData GetLoot(bool _isBoosted = false)
        {
            int multiplier = _isBoosted ? defaultBoostedMultiplier : 1;
            return GetLoot(multiplier);
        }

        /// <summary>
        /// Select a random group depending of the chances and the multiplier
        /// </summary>
        /// <param name="boostedMultiplier"></param>
        /// <returns></returns>
        public GroupData GetLoot(int boostedMultiplier)
        {
            GroupData groupData = GetLootImplementation(boostedMultiplier);
            // A drawn group whose id does not resolve to a group in
            // GroupsHandler.GetAllGroups(true) is discarded and drawn again. A null result from an
            // empty tier stops the loop and is returned.
            while (groupData != null && !GroupsHandler.GetAllGroups(true).Contains(GroupsHandler.GetGroupViaId(groupData.id)))
            {
                groupData = GetLootImplementation(boostedMultiplier);
            }
            return groupData;
        }

        /// <summary>
        /// Select a random group depending of the chances and the multiplier
        /// </summary>
        /// <param name="boostedMultiplier"></param>
        /// <returns></returns>
        private GroupData GetLootImplementation(int boostedMultiplier)
        {
            float randomChance = Random.Range(0f, 100f);
            if (boostedMultiplier < 1)
            {
                boostedMultiplier = 1;
            }

            // Integer division maps multipliers 1 to 3 to a divisor of 1 and 4 to 6 to 2. Example:
            // 9 gives (9+2)/3 = 3, so a roll of 6 becomes 2, which is below 2.5 and lands in ultra
            // rare.
            int adjustedMultiplier = (boostedMultiplier + 2) / 3;
            // With a divisor of 3 the value never exceeds about 33.3, so boosted draws never reach
            // the common tier.
            float chanceForCategory = randomChance / adjustedMultiplier;

            GroupData groupData = null;

            if (chanceForCategory < chanceUltraRare)
            {
                // An empty or unset tier yields null instead of falling back to another tier.
                if (ultraRareItems == null || ultraRareItems.Count == 0) return null;
                groupData = ultraRareItems[Random.Range(0, ultraRareItems.Count)];
            }
            else if (chanceForCategory < chanceVeryRare)
            {
                if (veryRareItems == null || veryRareItems.Count == 0) return null;
                groupData = veryRareItems[Random.Range(0, veryRareItems.Count)];
            }
            else if (chanceForCategory < chanceRare)
            {
                if (rareItems == null || rareItems.Count == 0) return null;
                groupData = rareItems[Random.Range(0, rareItems.Count)];
            }
            else if (chanceForCategory < chanceUnCommon)
            {
                if (unCommonItems == null || unCommonItems.Count == 0) return null;
                groupData = unCommonItems[Random.Range(0, unCommonItems.Count)];
            }
            else
            {
                if (commonItems == null || commonItems.Count == 0) return null;
                groupData = commonItems[Random.Range(0, commonItems.Count)];
            }
            return groupData;
        }
    }
}
