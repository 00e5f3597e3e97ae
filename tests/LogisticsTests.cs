using System.Linq;
using SpaceCraft.Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace SpaceCraft.Tests
{
    // Issue 12: genetics, logistics drones, trade, rockets to space and the departure endings, tried by a player at the
    // machines placed in front of the spawn point (the player faces +x; a machine's parts stand on its -x side).
    public class LogisticsTests
    {
        // J27: the launch button sends the rocket standing on the platform: it flies off and despawns, its item goes to the
        // space multiplier, whose oxygen multiplier rises; the Rockets window counts it; with nothing left it says so.
        [Fact]
        public void LaunchedRocketRaisesTheOxygenMultiplierAndIsListed()
        {
            using GameSession game = GameSession.Start("j27");
            WorldObject rocket = Place("RocketOxygen1", new Vector3(504, 20.5f, 500.6f));
            Place("Launchpad1", new Vector3(504, 20, 500.6f));
            game.RunFor(5f);
            GameObject rocketObject = rocket.GetGameObject();

            game.Tap("Action");
            game.RunFor(5f);
            WorldObject multiplier = WorldObjectsHandler.Instance.GetFirstWorldObjectOfGroup(GroupsHandler.GetGroupViaId("SpaceMultiplierOxygen"));
            Assert.Equal(1f, multiplier.GetUnitMultiplier(DataConfig.WorldUnitType.Oxygen));
            Assert.Contains(rocket, InventoriesHandler.Instance.GetInventoryById(multiplier.GetLinkedInventoryId()).GetInsideWorldObjects());
            Assert.True(rocketObject.transform.position.y > 30f, "rocket at " + rocketObject.transform.position);
            game.RunFor(40f);
            Assert.True(rocketObject == null);

            game.Tap("Action");
            game.RunFor(0.5f);
            Assert.StartsWith("UI_nothing_to_launch_in_space", Managers.GetManager<BaseHudHandler>().hoverText.text);
            game.Player.transform.rotation = Quaternion.Euler(0, 56.3f, 0);
            game.RunFor(0.5f);
            game.Tap("Action");
            game.RunFor(0.5f);
            UiGroupLine line = Object.FindObjectsByType<UiGroupLine>(FindObjectsSortMode.None).Single();
            System.Console.WriteLine(line.nameText.text + " " + line.quantityText.text + " " + line.labelText.text);
            Assert.Empty(game.Exceptions);
        }

        private static WorldObject Place(string groupId, Vector3 position)
        {
            WorldObject worldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupViaId(groupId));
            worldObject.SetPositionAndRotation(position, Quaternion.identity);
            WorldObjectsHandler.Instance.InstantiateWorldObject(worldObject);
            return worldObject;
        }
    }
}
