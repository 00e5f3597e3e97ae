using System.IO;
using System.Linq;
using SpaceCraft.Host;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    // J02: what a player changed in the world (an item put in the backpack, buildings that raise the heat) is written
    // by the game's save into <persistentDataPath>/<save>.json and is back when a new session loads that save.
    public class SaveLoadTests
    {
        [Fact]
        public void BackpackItemAndRaisedHeatSurviveSaveAndLoad()
        {
            using GameSession first = GameSession.Start("j02");
            Inventory backpack = first.Player.GetPlayerBackpack().GetInventory();
            bool added = false;
            InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId("Iron"), backpack, (success, id) => added = success);
            Vector3 place = PlanetSceneBuilder.SpawnPoint + new Vector3(8, 0, 0);
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("EnergyGenerator1"), place, Quaternion.identity);
            first.RunFor(0.5f);
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Heater1"), place + new Vector3(3, 0, 0), Quaternion.identity);
            WorldUnit heat = Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Heat);
            Assert.True(first.RunUntil(() => heat.GetValue() > 1f, 30f), "heat stays at " + heat.GetValue());
            Assert.True(added);

            SavedDataHandler savedData = Managers.GetManager<SavedDataHandler>();
            savedData.SaveWorldData();
            Assert.True(first.RunUntil(() => !savedData.IsSaving(), 5f));
            float savedHeat = heat.GetValue();
            string saveFile = Path.Combine(first.DataPath, "j02.json");
            Assert.Equal(10, File.ReadAllText(saveFile).Split('@').Length - 1);
            Assert.Empty(first.Exceptions);

            using GameSession second = first.Restart("j02");
            Inventory loadedBackpack = second.Player.GetPlayerBackpack().GetInventory();
            Assert.Equal(new[] { "Iron" }, loadedBackpack.GetInsideWorldObjects().Select(wo => wo.GetGroup().GetId()));
            Assert.True(Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Heat).GetValue() >= savedHeat);
            Assert.Contains(WorldObjectsHandler.Instance.GetConstructedWorldObjects(), wo => wo.GetGroup().GetId() == "Heater1");
            Assert.Empty(second.Exceptions);
        }
    }
}
