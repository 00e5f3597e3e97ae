using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The player's own items: the equipment (water filter, jetpack, multitool chips, compass and map chips), a food
    // with an effect on the player, the canister that PlayerStatus drops the lost items into when the player dies, and
    // an explosive charge that the player triggers (its setting, 3 once triggered, shows its blown state).
    public static class PlayerItems
    {
        public static void Create(Dictionary<string, GroupData> groups, GroupDataItem iron, GroupDataItem silicon)
        {
            Equipment(groups, "WaterFilter", DataConfig.EquipableType.Null, 0, silicon);
            Equipment(groups, "Jetpack1", DataConfig.EquipableType.Jetpack, 150, iron, silicon);
            Equipment(groups, "MultiBuild", DataConfig.EquipableType.MultiToolBuild, 1, iron);
            Equipment(groups, "MultiDeconstruct", DataConfig.EquipableType.MultiToolDeconstruct, 1, iron);
            Equipment(groups, "MultiToolLight2", DataConfig.EquipableType.MultiToolLight, 2, silicon);
            Equipment(groups, "HudCompass", DataConfig.EquipableType.CompassHUD, 0, silicon);
            Equipment(groups, "MapChip", DataConfig.EquipableType.MapChip, 0, silicon);

            GroupDataItem food = Add(groups, GroupAssets.Item("Astrofood", WorldPrefabs.Item("Astrofood"), DataConfig.ItemCategory.Food));
            food.usableType = DataConfig.UsableType.Eatable;
            food.value = 15;
            food.effectOnPlayer = ScriptableObject.CreateInstance<EffectOnPlayer>();
            food.effectOnPlayer.name = "EffectReduceOxygenConsumption";
            food.effectOnPlayer.effectOnPlayer = DataConfig.EffectOnPlayerType.ReduceOxygenConsumption;
            food.effectOnPlayer.durationInSeconds = 60;
            food.effectOnPlayer.localizationDescriptionId = "EFFECT_DESC_ReduceOxygenConsumption";
            food.effectOnPlayer.icon = GroupAssets.Icon("EffectReduceOxygenConsumption");

            GameObject canister = WorldPrefabs.Building("Canister", new Vector3(0.6f, 0.8f, 0.6f), (root, model) =>
            {
                root.AddComponent<InventoryAssociated>();
                root.AddComponent<InventoryAssociatedProxy>();
                model.AddComponent<ActionOpenable>();
            });
            Add(groups, GroupAssets.Constructible("Canister", canister, DataConfig.GroupCategory.Null)).inventorySize = 15;

            GameObject charge = WorldPrefabs.Building("ExplosiveCharge", new Vector3(0.8f, 1, 0.8f), (root, model) =>
            {
                root.AddComponent<SettingProxy>();
                GameObject blown = WorldPrefabs.AddModel(root, new Vector3(0.8f, 0.1f, 0.8f));
                blown.name = "Blown";
                root.AddComponent<WorldObjectMultipleStates>().states = new List<GameObject> { model, blown };
                model.AddComponent<ActionExplodable>();
            });
            Add(groups, GroupAssets.Constructible("ExplosiveCharge", charge, DataConfig.GroupCategory.Null));
        }

        private static void Equipment(Dictionary<string, GroupData> groups, string id, DataConfig.EquipableType type, int value, params GroupDataItem[] recipe)
        {
            GroupDataItem item = Add(groups, GroupAssets.Item(id, WorldPrefabs.Item(id), DataConfig.ItemCategory.Equipment));
            item.equipableType = type;
            item.value = value;
            GroupAssets.WithRecipe(item, recipe);
        }

        private static T Add<T>(Dictionary<string, GroupData> groups, T group) where T : GroupData
        {
            groups.Add(group.id, group);
            return group;
        }
    }
}
