using System.Collections.Generic;

namespace SpaceCraft.Host
{
    // The vehicles' groups: a vehicle, crafted in the world at a vehicle crafter, with its storage (its inventory) and its
    // equipment (its secondary inventory). Added to the game's groups before the static objects list is made.
    public static class VehicleAssets
    {
        public static void Create(GameAssets assets)
        {
            GroupDataItem iron = assets.Item("Iron");
            GroupDataItem cobalt = assets.Item("Cobalt");
            GroupDataItem vehicle = GroupAssets.WithRecipe(GroupAssets.Item("Vehicle1", VehiclePrefabs.Vehicle("Vehicle1", assets.Controls)), iron, iron, cobalt);
            vehicle.craftableInList = new List<DataConfig.CraftableIn> { DataConfig.CraftableIn.CraftVehicleT1 };
            vehicle.craftedInWorld = true;
            vehicle.inventorySize = 8;
            vehicle.secondaryInventoriesSize = new List<int> { 2 };
            assets.Groups.Add(vehicle.id, vehicle);
        }
    }
}
