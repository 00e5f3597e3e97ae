/*
 * Each test starts a GameSession under a save name and drives it with taps, UI clicks and game
 * time. It then reads state from the shared handlers, such as Managers,
 * WorldObjectsHandler.Instance and InventoriesHandler.Instance. Two tests save the game first and
 * then call Restart on the same name. After that, the handlers and Player belong to the second
 * session, so every check that follows reads what was loaded back. Each session keeps its own
 * Exceptions log, which is asserted separately.
 */
using System.IO;
using System.Linq;
using SpaceCraft.Host;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace SpaceCraft.Tests
{
    // The pause menu's save and the autosave write <persistentDataPath>/<save>.json in its ten chunks, and a new
    // session on that save has back what the player had; a corrupt save file chosen in the menu goes the game's own way.
    public class SaveLoadTests
    {
        [Fact]
        public void PauseMenuSaveKeepsTheBackpackTheHeatAndTheBuildings()
        {
            using GameSession first = GameSession.Start("j02");
            // The backpack of the first session. After Restart, the backpack is looked up again
            // from the second session's player.
            Inventory backpack = first.Player.GetPlayerBackpack().GetInventory();
            bool added = false;
            // The outcome arrives only through the callback. So `added` is asserted after the
            // session has run, not right here.
            InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId("Iron"), backpack, (success, id) => added = success);
            // The generator goes eight metres along x from the spawn point, and the heater three
            // metres further on.
            Vector3 place = PlanetSceneBuilder.SpawnPoint + new Vector3(8, 0, 0);
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("EnergyGenerator1"), place, Quaternion.identity);
            // The generator gets half a second in the world before the heater is placed. Heat only
            // grows while the base has energy, as the gating test in TerraformationTests shows.
            first.RunFor(0.5f);
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Heater1"), place + new Vector3(3, 0, 0), Quaternion.identity);
            WorldUnit heat = Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Heat);
            // Waits up to 30 s of game time. On failure, the message gives the heat value at that
            // point.
            Assert.True(first.RunUntil(() => heat.GetValue() > 1f, 30f), "heat stays at " + heat.GetValue());
            Assert.True(added);

            first.Tap("Escape");
            WindowsHandler windows = Managers.GetManager<WindowsHandler>();
            UiWindowPause pause = (UiWindowPause)windows.GetWindowViaUiId(DataConfig.UiType.Pause);
            Assert.True(pause.gameObject.activeInHierarchy);
            first.RunFor(0.5f);
            // Half a second after Escape, the open pause window has stopped game time.
            Assert.Equal(0f, Time.timeScale);
            // Heat is read while the game is paused, so it matches what the Save click writes.
            float savedHeat = heat.GetValue();
            Assert.True(first.Devices.Click("UiWindowPause/Save"));
            // Split returns one more piece than there are separators, so Length - 1 is the number
            // of '@' characters in the file.
            Assert.Equal(10, File.ReadAllText(first.SaveFilePath("j02")).Split('@').Length - 1);
            Assert.True(first.Devices.Click("BackToGame"));
            Assert.False(windows.GetHasUiOpen());
            Assert.False(pause.gameObject.activeInHierarchy);
            first.RunFor(0.5f);
            // Once the pause window has closed, time runs again.
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(first.Exceptions);

            using GameSession second = first.Restart("j02");
            // Player and the handlers now come from the session that loaded the file.
            Inventory loadedBackpack = second.Player.GetPlayerBackpack().GetInventory();
            // This is a sequence comparison, so the loaded backpack must hold the Iron and nothing
            // else.
            Assert.Equal(new[] { "Iron" }, loadedBackpack.GetInsideWorldObjects().Select(wo => wo.GetGroup().GetId()));
            // The check uses at-least, which leaves room for heat the heater adds after loading.
            Assert.True(Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Heat).GetValue() >= savedHeat);
            Assert.Contains(WorldObjectsHandler.Instance.GetConstructedWorldObjects(), wo => wo.GetGroup().GetId() == "Heater1");
            Assert.Empty(second.Exceptions);
        }

        [Fact]
        public void AutosaveAfterTenMinutesKeepsThePlayersGauges()
        {
            using GameSession first = GameSession.Start("autosave");
            // FileInfo.Length throws for a missing file, so the new game must already have written
            // its save. That first length is the baseline.
            string saveFile = first.SaveFilePath("autosave");
            long newGameLength = new FileInfo(saveFile).Length;
            // A change in file length marks the autosave. The wait of 610 s gives ten minutes plus
            // ten seconds of margin.
            Assert.True(first.RunUntil(() => new FileInfo(saveFile).Length != newGameLength, 610f), "no autosave in ten minutes");
            float thirst = first.Player.GetPlayerGaugesHandler().GetPlayerThirstValue();
            // Thirst below 90 shows the gauge has drained. Getting that value back at restart
            // therefore means it came from the save.
            Assert.True(thirst < 90f, "thirst at " + thirst);
            Assert.Empty(first.Exceptions);

            using GameSession second = first.Restart("autosave");
            // The half-point tolerance covers the drain between the autosave and the read above.
            Assert.InRange(second.Player.GetPlayerGaugesHandler().GetPlayerThirstValue(), thirst - 0.5f, thirst + 0.5f);
            Assert.Empty(second.Exceptions);
        }

        [Fact]
        public void CorruptSaveFileHostsAnEmptyWorldThatThePlayerCannotJoin()
        {
            using GameSession game = GameSession.StartWithSaveFile("corrupt", "not a save file");
            // Ten seconds for the host and the planet to come up, even with an unreadable file.
            game.RunFor(10f);

            Assert.True(NetworkManager.Singleton.IsHost);
            Assert.True(Managers.GetManager<PlanetLoader>().GetIsLoaded());
            // The scene's objects, and the DNA sequences (with their traits) of the wild herd in the scene.
            Assert.All(WorldObjectsHandler.Instance.GetAllWorldObjects().Values, wo => Assert.True(WorldObjectsIdHandler.IsWorldObjectFromScene(wo.GetId()) || wo.GetGroup().GetId() is "DNASequence" or "GeneticTrait"));
            // No local player ever joins this session.
            Assert.Null(game.Player);
            // The corrupt file is still there, byte for byte, after ten seconds of hosting.
            Assert.Equal("not a save file", File.ReadAllText(game.SaveFilePath("corrupt")));
            // Without a local player, the wild herd's InventorySpawnContent throws on each update, as the game's code does.
            Assert.All(game.Exceptions, exception => Assert.Contains("InventorySpawnContent.UpdateComponent", exception));
        }
    }
}
