/*
 * Two tests start fresh games by name. The first only waits, then checks the hosting, the
 * managers, the player's start and the HUD. The second steers the player with look and move inputs
 * toward coordinates from PlanetSourcesBuilder and PlanetSceneBuilder to mine a rock, craft and
 * equip a MultiBuild, and open the construction window. It times each leg either by game seconds
 * or by polling the player's position. Both tests end by asserting that no exceptions were logged.
 */
using SpaceCraft.Host;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    // From the main menu, a new game hosts the session, loads the static data and the planet, creates the world,
    // starts the managers and places the player at the planet's spawn point with a backpack and an equipment inventory.
    public class StartTests
    {
        [Fact]
        public void NewGameHostsAndPlacesThePlayerAtThePlanetSpawnPoint()
        {
            using GameSession game = GameSession.Start("newgame");
            // Five seconds of game time for hosting, loading and spawning.
            game.RunFor(5f);

            Assert.True(NetworkManager.Singleton.IsHost);
            PlanetLoader planetLoader = Managers.GetManager<PlanetLoader>();
            Assert.True(planetLoader.GetIsLoaded());
            Assert.Equal(GameAssets.PlanetId, planetLoader.GetPlanetData().GetPlanetId());
            Assert.Equal("Iron", Readable.GetGroupName(GroupsHandler.GetGroupViaId("Iron")));
            Assert.True(Managers.GetManager<WorldUnitsHandler>().AreUnitsInited());
            // A new world holds the planet's starting pod.
            Assert.NotNull(WorldObjectsHandler.Instance.GetFirstWorldObjectOfGroup(GroupsHandler.GetStartingPodGroup(GameAssets.PlanetId)));
            Assert.NotNull(Managers.GetManager<SavedDataHandler>());
            Assert.NotNull(Managers.GetManager<WindowsHandler>());
            Assert.NotNull(Managers.GetManager<PerformancersManager>());
            Assert.False(Managers.GetManager<WindowsHandler>().GetHasUiOpen());

            PlayerMainController player = game.Player;
            // The player must stand within one centimetre of the spawn point.
            Assert.True(Vector3.Distance(PlanetSceneBuilder.SpawnPoint, player.transform.position) < 0.01f, "player at " + player.transform.position);
            Assert.Equal(GameConfig.startPlayerInventorySize, player.GetPlayerBackpack().GetInventory().GetSize());
            Assert.Equal(GameConfig.startPlayerEquipmentSize, player.GetPlayerEquipment().GetInventory().GetSize());
            Assert.True(player.GetPlayerCanAct().GetCanMove());
            // The oxygen gauge starts full.
            Assert.Equal(100f, PlayerGauge<PlayerGaugeOxygen>.Instance.gaugeSlider.value);
            // The HUD shows the first objective's text.
            Assert.Contains(Object.FindObjectsByType<TextMeshProUGUI>(FindObjectsSortMode.None), text => text.text.StartsWith("Reach a blue sky"));
            Assert.Empty(game.Exceptions);
        }

        // A new game's player mines a rock of the row behind the pod, crafts a MultiBuild at the pod's crafter (on the right, up),
        // equips it and opens the construction window.
        [Fact]
        public void ANewGamesPlayerMinesCraftsAMultiBuildAtThePodAndOpensTheConstructionWindow()
        {
            using GameSession game = GameSession.Start("newmultibuild");
            // Turns the view, then walks left until the player is level with or past the start of
            // the row of rocks on z.
            game.Devices.Look(1500, 0);
            game.Devices.Move(-1, 0);
            Assert.True(game.RunUntil(() => game.Player.transform.position.z <= PlanetSourcesBuilder.RocksStart.z, 5f));
            // Walks forward for 3.6 s to reach a rock, then mines it with Action and waits two
            // seconds.
            game.Devices.Move(0, 1);
            game.RunFor(3.6f);
            game.Devices.Move(0, 0);
            game.Tap("Action");
            game.RunFor(2f);
            // Turns again, walks forward until level with the spawn point on x, then moves left
            // until level with it on z. This brings the player back beside the pod.
            game.Devices.Look(1500, 0);
            game.Devices.Move(0, 1);
            Assert.True(game.RunUntil(() => game.Player.transform.position.x >= PlanetSceneBuilder.SpawnPoint.x, 10f));
            game.Devices.Move(-1, 0);
            Assert.True(game.RunUntil(() => game.Player.transform.position.z >= PlanetSceneBuilder.SpawnPoint.z, 5f));
            game.Devices.Move(0, 0);
            // Aims at the pod's crafter, then opens it with Action.
            game.Devices.Look(750, 230);
            game.RunFor(0.5f);
            game.Tap("Action");
            game.RunFor(0.5f);
            // On failure, the screen dump shows what was open instead.
            Assert.True(game.Devices.Click("Grid/MultiBuild"), game.Devices.Screen());
            game.RunFor(1f);
            game.Tap("OpenInventory");
            game.RunFor(0.5f);
            // Clicking the MultiBuild in the backpack equips it.
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/MultiBuild"));
            game.Tap("Escape");
            game.RunFor(0.5f);
            game.Tap("OpenConstruction");
            game.RunFor(0.5f);
            // The screen dump names the open window.
            Assert.Contains("window UiWindowConstruction", game.Devices.Screen());
            Assert.Empty(game.Exceptions);
        }
    }
}
