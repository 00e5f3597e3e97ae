using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The player's own items: the equipment (water filter, jetpack, multitool chips, compass and map chips, and crafted at
    // the craft station: rebreather, mining speed chip, speed boots, equipment expansion, clean construction chip), foods
    // with an effect on the player, items used from the backpack (tokens, a flare dropped, a flag placed where aimed as a
    // building's ghost is), the canister that PlayerStatus drops the lost items into when the player dies, and an
    // explosive charge that the player triggers (its setting, 3 once triggered, shows its blown state).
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
            GroupDataItem cobalt = (GroupDataItem)groups["Cobalt"];
            Crafted(Equipment(groups, "Rebreather1", DataConfig.EquipableType.AirFilter, 0, silicon, cobalt));
            Crafted(Equipment(groups, "MultiToolMineSpeed1", DataConfig.EquipableType.MultiToolMineSpeed, 50, iron, cobalt));
            Crafted(Equipment(groups, "BootsSpeed1", DataConfig.EquipableType.Speed, 20, iron, silicon));
            Crafted(Equipment(groups, "EquipmentIncrease1", DataConfig.EquipableType.EquipmentIncrease, 2, iron, iron));
            Crafted(Equipment(groups, "MultiToolCleanConstruction", DataConfig.EquipableType.MultiToolCleanConstruction, 0, silicon, silicon));

            Food(groups, "Astrofood", DataConfig.EffectOnPlayerType.ReduceOxygenConsumption);
            GroupDataItem vegetable = (GroupDataItem)groups["Vegetable0Growable"];
            Crafted(GroupAssets.WithRecipe(Food(groups, "Syrup1", DataConfig.EffectOnPlayerType.ReduceWaterConsumption), vegetable, (GroupDataItem)groups["WaterBottle1"]));
            Crafted(GroupAssets.WithRecipe(Food(groups, "EnergyBar1", DataConfig.EffectOnPlayerType.IncreaseSpeed), vegetable, vegetable));

            Usable(groups, "TokenCrate1", WorldPrefabs.Item("TokenCrate1"), DataConfig.UsableType.AquireTokens, 50, cobalt, cobalt);
            Usable(groups, "Flare1", WorldPrefabs.Item("Flare1"), DataConfig.UsableType.ConsumeByDroping, 0, silicon);
            GameObject flag = WorldPrefabs.Item("Flag1");
            ConstructionPrefabs.Placeable(flag, new Vector3(0.3f, 0.3f, 0.3f));
            Usable(groups, "Flag1", flag, DataConfig.UsableType.Buildable, 0, iron);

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

        private static GroupDataItem Equipment(Dictionary<string, GroupData> groups, string id, DataConfig.EquipableType type, int value, params GroupDataItem[] recipe)
        {
            GroupDataItem item = Add(groups, GroupAssets.Item(id, WorldPrefabs.Item(id), DataConfig.ItemCategory.Equipment));
            item.equipableType = type;
            item.value = value;
            return GroupAssets.WithRecipe(item, recipe);
        }

        // A food eaten for 15 of health, with that effect on the player for a minute (its icon and description key).
        private static GroupDataItem Food(Dictionary<string, GroupData> groups, string id, DataConfig.EffectOnPlayerType effect)
        {
            GroupDataItem food = Add(groups, GroupAssets.Item(id, WorldPrefabs.Item(id), DataConfig.ItemCategory.Food));
            food.usableType = DataConfig.UsableType.Eatable;
            food.value = 15;
            food.effectOnPlayer = ScriptableObject.CreateInstance<EffectOnPlayer>();
            food.effectOnPlayer.name = "Effect" + effect;
            food.effectOnPlayer.effectOnPlayer = effect;
            food.effectOnPlayer.durationInSeconds = 60;
            food.effectOnPlayer.localizationDescriptionId = "EFFECT_DESC_" + effect;
            food.effectOnPlayer.icon = GroupAssets.Icon("Effect" + effect);
            return food;
        }

        // An item used from the backpack (right click): its value in tokens, dropped, or placed as a building.
        private static void Usable(Dictionary<string, GroupData> groups, string id, GameObject prefab, DataConfig.UsableType type, int value, params GroupDataItem[] recipe)
        {
            GroupDataItem item = Crafted(GroupAssets.WithRecipe(Add(groups, GroupAssets.Item(id, prefab)), recipe));
            item.usableType = type;
            item.value = value;
        }

        // Crafted at the craft station.
        private static GroupDataItem Crafted(GroupDataItem item)
        {
            item.craftableInList.Add(DataConfig.CraftableIn.CraftStationT1);
            return item;
        }

        private static T Add<T>(Dictionary<string, GroupData> groups, T group) where T : GroupData
        {
            groups.Add(group.id, group);
            return group;
        }
    }
}
