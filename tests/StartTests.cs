using Unity.Netcode;
using Xunit;
using SpaceCraft.Host;

namespace SpaceCraft.Tests
{
    // J01: from the main menu, a new game hosts the session, loads the static data and the planet, creates the world
    // and places the player at the planet's spawn point with a backpack and an equipment inventory.
    public class StartTests
    {
        [Fact]
        public void NewGameHostsAndPlacesThePlayerAtThePlanetSpawnPoint()
        {
            using GameSession game = GameSession.Start("newgame");
            game.RunFor(5f);

            Assert.True(NetworkManager.Singleton.IsHost);
            PlanetLoader planetLoader = Managers.GetManager<PlanetLoader>();
            Assert.True(planetLoader.GetIsLoaded());
            Assert.Equal(GameAssets.PlanetId, planetLoader.GetPlanetData().GetPlanetId());
            Assert.NotNull(GroupsHandler.GetGroupViaId("Iron"));
            Assert.True(Managers.GetManager<WorldUnitsHandler>().AreUnitsInited());
            Assert.NotNull(WorldObjectsHandler.Instance.GetFirstWorldObjectOfGroup(GroupsHandler.GetStartingPodGroup(GameAssets.PlanetId)));

            PlayerMainController player = game.Player;
            Assert.Equal(PlanetSceneBuilder.SpawnPoint, player.transform.position);
            Assert.Equal(GameConfig.startPlayerInventorySize, player.GetPlayerBackpack().GetInventory().GetSize());
            Assert.Equal(GameConfig.startPlayerEquipmentSize, player.GetPlayerEquipment().GetInventory().GetSize());
            Assert.True(player.GetPlayerCanAct().GetCanMove());
            Assert.Empty(game.Exceptions);
        }
    }
}
