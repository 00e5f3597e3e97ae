using System.Collections.Generic;

namespace SpaceCraft.Host
{
    // What crafting needs beside GameAssets' groups: where the consumables and the equipment are crafted, the pin chip
    // (it lets the player pin recipes) and a decoration crafted in the world, at the craft station's spawn point.
    public static class CraftAssets
    {
        public static void Add(GameAssets assets)
        {
            foreach (string id in new[] { "WaterBottle1", "OxygenCapsule1", "Backpack1", "OxygenTank1" })
            {
                assets.Item(id).craftableInList.Add(DataConfig.CraftableIn.CraftStationT1);
            }
            // The tools, equipment and food of the pod's crafter (a craft station from the start).
            foreach (string id in new[] { "MultiBuild", "MultiDeconstruct", "MultiToolLight2", "WaterFilter", "HudCompass", "MapChip", "Jetpack1", "Astrofood" })
            {
                assets.Item(id).craftableInList.Add(DataConfig.CraftableIn.CraftStationT1);
            }
            GroupDataItem iron = assets.Item("Iron");
            GroupDataItem pinChip = Add(assets, GroupAssets.Item("PinChip1", WorldPrefabs.Item("PinChip1"), DataConfig.ItemCategory.Equipment), iron);
            pinChip.equipableType = DataConfig.EquipableType.PinChip;
            pinChip.value = 3;
            GroupDataItem flowerPot = Add(assets, GroupAssets.Item("FlowerPot1", WorldPrefabs.Building("FlowerPot1", new UnityEngine.Vector3(0.5f, 0.5f, 0.5f))), iron, assets.Item("Silicon"));
            flowerPot.craftedInWorld = true;
        }

        // A group crafted at the craft station from that recipe.
        private static GroupDataItem Add(GameAssets assets, GroupDataItem item, params GroupDataItem[] recipe)
        {
            GroupAssets.WithRecipe(item, recipe).craftableInList.Add(DataConfig.CraftableIn.CraftStationT1);
            return assets.Add(item);
        }
    }
}
