/*
 * Builds the starting item list for an inventory placed in the scene, identified by its
 * WorldUniqueId. Always-groups come first, followed by chance-based groups and world-instance loot
 * scaled by rarity. Loot tied to the terraformation stage and extras added when ores are
 * randomized come next. The list is then cut to the inventory size, so items added earlier win
 * over items added later. GetGeneratedGroups changes size and terraStageLootAdded, so calling it
 * again can give different amounts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(WorldUniqueId))]
    public class InventoryFromScene : MonoBehaviour
    {
        /// <summary>
        /// The largest number of instance-loot draws per generation, so the draw count is 1 to 3.
        /// </summary>
        private int maxNumberOfInstanceLootToAdd = 3;

        [SerializeField] private int size;
        [SerializeField] private List<GroupData> everyTimeGroups;
        /// <summary>
        /// Percent chance for each sometimes-group. A roll from 0 to 99 must be lower than this, so
        /// 100 always adds the group and 1 adds it 1% of the time.
        /// </summary>
        [SerializeField, Range(1, 100)] private int chanceForEachGroup;
        [SerializeField] private List<GroupData> someTimesGroups;
        /// <summary>
        /// The number of stage-dependent loot draws. Instance loot lowers it, and a random
        /// adjustment of plus or minus 2 can follow.
        /// </summary>
        [SerializeField, Tooltip("Will add X loot depeding on terrastage")] private int terraStageLootAdded = 0;
        [SerializeField, Tooltip("If checked, rare loot will have more chance to drop")] private bool boostedLoot;
        [SerializeField, Tooltip("If checked, specific loot depending on the instance rarity will drop")] private bool hasWorldInstanceLoot;

        public int GetInventoryGeneratedId()
        {
            return GetComponent<WorldUniqueId>().GetWorldUniqueId();
        }
        public int GetSize()
        {
            // An unset size of 0 is stored and returned as 10.
            if(size == 0)
            {
                size = 10;
            }
            return size;
        }

        public int GetGroupQuantity(GroupData data)
        {
            PlayersDataManager manager = PlayersDataManager.Instance;
            // With more than one player's data, eatable items scale with the player count. For
            // example, 3 players give 1 to 3 copies, because the upper bound of the integer range
            // is exclusive.
            if (manager != null && manager.GetPlayerDataCount() > 1)
            {
                if (data as GroupDataItem is GroupDataItem groupDataItem && groupDataItem.usableType == DataConfig.UsableType.Eatable)
                {
                    return Random.Range(1, manager.GetPlayerDataCount() + 1);
                }
            }

            return 1;
        }

        public List<Group> GetGeneratedGroups()
        {
            InventoryLootHandler lootHandler = Managers.GetManager<InventoryLootHandler>();

            List<Group> groups = new List<Group>();
                // Null entries in either list are skipped.
                foreach (GroupData group in everyTimeGroups)
                {
                    if(group == null)
                    {
                        continue;
                    }

                // Each always-group adds its quantity in copies of the runtime group with the same
                // id.
                int numberOfGroup = GetGroupQuantity(group);

                    for (int i = 0; i < numberOfGroup; i++)
                    {
                        groups.Add(GroupsHandler.GetGroupViaId(group.id));
                    }
                }
                foreach (GroupData group in someTimesGroups)
                {
                    if(group == null)
                    {
                        continue;
                    }
                    // Each sometimes-group is rolled on its own, and the quantity applies only
                    // when the roll succeeds.
                    if (chanceForEachGroup > Random.Range(0, 100))
                    {
                    int numberOfGroup = GetGroupQuantity(group);
                    for (int i = 0; i < numberOfGroup; i++)
                    {
                        groups.Add(GroupsHandler.GetGroupViaId(group.id));
                    }
                }
                }

            // InstanceLoot
            if (hasWorldInstanceLoot)
            {
                // Instance loot needs an opened world instance. Without one, this step and its
                // deduction are skipped.
                WorldInstanceData data = Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData();
                if (data != null)
                {
                    int rarity = data.GetLootRarirityLevel();

                    if (boostedLoot)
                    {
                        // Boosted loot raises the rarity level by 2 before drawing.
                        rarity += 2;
                    }

                    int loot = Random.Range(1, maxNumberOfInstanceLootToAdd + 1);
                    for (int i = 0; i < loot; i++)
                    {
                        GroupData instanceGroupLoot = lootHandler.GetLootDependingOnInstanceRarity(rarity);
                        
                        // Draws that return null are skipped but still count toward the number
                        // drawn.
                        if(instanceGroupLoot == null)
                        {
                            continue;
                        }
                        groups.Add(GroupsHandler.GetGroupViaId(instanceGroupLoot.id));
                    }

                    // Instance draws lower the stage loot budget by their count. For example, a
                    // budget of 4 with 2 draws leaves 2, and the value can go below 0.
                    terraStageLootAdded -= loot;
                }
            }

            // GenericLoot
            if (terraStageLootAdded > 0)
            {
                // Two independent rolls, each passing for 51 to 99, add 2 and then subtract 2. A
                // budget of 4 therefore becomes 2, 4 or 6. The result is stored back in the field.
                terraStageLootAdded = Random.Range(0, 100) > 50 ? terraStageLootAdded + 2 : terraStageLootAdded;
                terraStageLootAdded = Random.Range(0, 100) > 50 ? terraStageLootAdded - 2 : terraStageLootAdded;

                for (int i = 0; i < terraStageLootAdded; i++)
                {
                    // Each draw depends on the terraformation stage and on the boosted flag, and
                    // null results are skipped.
                    GroupData terraStageGroupLoot = lootHandler.GetLootDepedingOnTerraStage(boostedLoot);
                    if (terraStageGroupLoot == null)
                    {
                        continue;
                    }

                    groups.Add(GroupsHandler.GetGroupViaId(terraStageGroupLoot.id));
                }
            }

            // If activate randomize mineable, manage inventory loot resources
            InventoryLootDependingOnGameSettings inventoryLootDependingOnGameSettings = GetComponent<InventoryLootDependingOnGameSettings>();
            // Runs only when the InventoryLootDependingOnGameSettings component is present and
            // opted in, and the current game settings randomize mineables.
            if(inventoryLootDependingOnGameSettings != null && inventoryLootDependingOnGameSettings.GetActivateOnRandomizeOres() && Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetRandomizeMineables())
            {
                // Raises the stored size, and this increase applies on each call.
                size += inventoryLootDependingOnGameSettings.GetIncreaseSize();
                foreach (GroupData data in inventoryLootDependingOnGameSettings.GetAddedGroups())
                {
                    if (data == null)
                    {
                        continue;
                    }
                    // Each added group has its own roll against the component's chance and adds
                    // one copy.
                    if (inventoryLootDependingOnGameSettings.GetChanceForEachTimeGroup() > Random.Range(0, 100))
                    {
                        groups.Add(GroupsHandler.GetGroupViaId(data.id));
                    }
                }
            }

            // If more items are added that the size of the inventory, remove them
            if (groups.Count > GetSize())
            {
                // Keeps the first GetSize() entries. For example, 13 generated groups with size 10
                // lose the last 3, which are the ones added last.
                groups.RemoveRange(GetSize(), groups.Count - GetSize());
            }

            return groups;
        }
    }
}
