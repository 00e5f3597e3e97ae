using System.Collections.Generic;

namespace SpaceCraft.Host
{
    // The vehicles' groups: a vehicle, crafted in the world at a vehicle crafter (a buildable item: counted among the
    // constructed objects, which the drones' tasks look their inventories up in), with its storage (its inventory) and
    // its equipment (its secondary inventory), the garage that vehicles are brought back to, and the chips that equip it:
    // more storage, more equipment slots, more speed (in percent), the logistics of its storage. Added to the game's
    // groups before the static objects list is made.
    public static class VehicleAssets
    {
        public static void Create(GameAssets assets)
        {
            GroupDataItem iron = assets.Item("Iron");
            GroupDataItem cobalt = assets.Item("Cobalt");
            GroupDataItem vehicle = GroupAssets.WithRecipe(GroupAssets.Item("Vehicle1", VehiclePrefabs.Vehicle("Vehicle1", assets.Controls)), iron, iron, cobalt);
            vehicle.craftableInList = new List<DataConfig.CraftableIn> { DataConfig.CraftableIn.CraftVehicleT1 };
            vehicle.craftedInWorld = true;
            vehicle.usableType = DataConfig.UsableType.Buildable;
            vehicle.inventorySize = 8;
            vehicle.secondaryInventoriesSize = new List<int> { 2 };
            assets.Add(vehicle);
            GroupDataConstructible garage = GroupAssets.Constructible("VehicleGarage1", VehiclePrefabs.Garage(), DataConfig.GroupCategory.Machines, iron, iron, cobalt);
            assets.Add(garage);
            Chip(assets, "VehicleStorage1", DataConfig.EquipableType.BackpackIncrease, 4, iron, iron);
            Chip(assets, "VehicleExpansion1", DataConfig.EquipableType.EquipmentIncrease, 2, iron, cobalt);
            Chip(assets, "VehicleSpeed1", DataConfig.EquipableType.Speed, 30, cobalt, cobalt);
            Chip(assets, "VehicleLogistics1", DataConfig.EquipableType.LogisticChip, 0, iron, cobalt).craftableInList.Add(DataConfig.CraftableIn.CraftStationT1);
        }

        private static GroupDataItem Chip(GameAssets assets, string id, DataConfig.EquipableType type, int value, params GroupDataItem[] recipe)
        {
            GroupDataItem chip = GroupAssets.WithRecipe(GroupAssets.Item(id, WorldPrefabs.Item(id), DataConfig.ItemCategory.Equipment), recipe);
            chip.itemSubCategory = DataConfig.ItemSubCategory.VehicleEquipment;
            chip.equipableType = type;
            chip.value = value;
            chip.craftableInList.Add(DataConfig.CraftableIn.CraftVehicleT1);
            return assets.Add(chip);
        }
    }
}
