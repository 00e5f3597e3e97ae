/*
 * Drives a GameSession through simulated devices. Each test starts a session and places the player
 * at PlanetPropsBuilder.YardPoint with yaw 90, which faces +x. It puts world objects a little way
 * along +x, then alternates Tap and Look inputs with RunFor, which advances game time. Results are
 * asserted on the backpack's item ids, the on-screen text and scene objects. Every test finally
 * checks that the session recorded no exception, and each session is disposed by its using.
 */
using System.Linq;
using SpaceCraft.Host;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    // What the player aims at (PlayerAimController's ray from the camera) shows its name; the action input mines
    // the rock after the multitool's mining time and grabs an item from the ground, unless the backpack is full; it
    // triggers an explosive charge (ActionExplodable), which then shows its blown state.
    public class AimAndActTests
    {
        [Fact]
        public void AimingShowsTheRocksNameTheActionMinesItThenGrabsTheItemLookedDownAt()
        {
            using GameSession game = StartAtTheRockWithCobaltOnTheGround();
            // The rock is already under the aim from the setup helper, so this tap starts mining
            // at once.
            game.Devices.Tap("Action");
            game.RunFor(0.5f);
            // Half a second in, the backpack is still empty. After a second and a half the iron is
            // in, so the mining time lies between those two.
            Assert.Empty(Backpack(game));
            game.RunFor(1f);
            Assert.Equal(new[] { "Iron" }, Backpack(game));

            // Pitching the view down brings the cobalt, 1.5 units ahead, under the aim.
            game.Devices.Look(0, -400);
            game.RunFor(0.5f);
            Assert.Contains("ItemName: Cobalt", game.Devices.Screen());
            game.Devices.Tap("Action");
            game.RunFor(0.5f);
            // Ids come back in inventory order, so the iron mined first is listed first.
            Assert.Equal(new[] { "Iron", "Cobalt" }, Backpack(game));
            Assert.Empty(game.Exceptions);
        }

        // Looking away stops the mining: the rock mined again takes the whole mining time from its new start.
        [Fact]
        public void MiningAgainAfterLookingAwayTakesTheWholeMiningTime()
        {
            using GameSession game = StartAtTheRockWithCobaltOnTheGround();
            // Timeline: tap at 0, turn away at 0.2 s, back at 0.3 s, second tap at 0.4 s. The
            // empty check comes 0.6 s after the second tap and the iron 1.1 s after it.
            game.Devices.Tap("Action");
            game.RunFor(0.2f);
            game.Devices.Look(1500, 0);
            game.RunFor(0.1f);
            game.Devices.Look(-1500, 0);
            game.RunFor(0.1f);
            game.Devices.Tap("Action");
            game.RunFor(0.6f);
            Assert.Empty(Backpack(game));
            game.RunFor(0.5f);
            Assert.Equal(new[] { "Iron" }, Backpack(game));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void AFullBackpackRefusesTheRockAndTheItemWithItsMessage()
        {
            using GameSession game = StartAtTheRockWithCobaltOnTheGround();
            Inventory backpack = game.Player.GetPlayerBackpack().GetInventory();
            // One silicon per slot, GetSize times, leaves no free slot for the iron or the cobalt.
            for (int i = 0; i < backpack.GetSize(); i++)
            {
                InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId("Silicon"), backpack);
            }
            game.Devices.Tap("Action");
            // This is checked right after the tap with no RunFor, so the message appears within
            // the tap itself.
            Assert.Contains("HoverText: Inventory full", game.Devices.Screen());
            game.Devices.Look(0, -400);
            // Two seconds is longer than the mining time found in the first test, so a refused
            // mining cannot still complete later.
            game.RunFor(2f);
            game.Devices.Tap("Action");
            game.RunFor(0.5f);

            Assert.DoesNotContain("Iron", Backpack(game));
            Assert.DoesNotContain("Cobalt", Backpack(game));
            // The rock stays in the scene under its own name, since it was never mined away.
            Assert.NotNull(GameObject.Find("RockIron"));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void TheActionTriggersTheExplosiveChargeWhichShowsItsBlownState()
        {
            using GameSession game = GameSession.Start("explode");
            game.Player.SetPlayerPlacement(PlanetPropsBuilder.YardPoint, Quaternion.Euler(0, 90, 0), true);
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("ExplosiveCharge"), PlanetPropsBuilder.YardPoint + new Vector3(2, 0, 0), Quaternion.identity);
            // The charge is 2 units ahead, nearer than the cobalt, and is aimed at with a smaller
            // downward look.
            game.Devices.Look(0, -200);
            game.RunFor(1f);
            Assert.Contains("HoverText: Trigger", game.Devices.Screen());

            game.Devices.Tap("Action");
            game.RunFor(0.5f);
            // Unity names an instantiated copy with the "(Clone)" suffix.
            GameObject charge = GameObject.Find("ExplosiveCharge(Clone)");
            Assert.True(charge.transform.Find("Blown").gameObject.activeSelf);
            Assert.False(charge.transform.Find("Model").gameObject.activeSelf);
            Assert.DoesNotContain("Trigger", game.Devices.Screen());
            // Checks the setting held on the world object, not just what the scene shows.
            Assert.Equal(3, charge.GetComponent<WorldObjectAssociated>().GetWorldObject().GetSetting());
            Assert.Empty(game.Exceptions);
        }

        // The player at the yard, facing the rock, with a piece of cobalt on the ground between them; its name shows.
        private static GameSession StartAtTheRockWithCobaltOnTheGround()
        {
            // Every caller gets a session already advanced by one second, with the rock's name
            // asserted on screen.
            GameSession game = GameSession.Start("aim");
            game.Player.SetPlayerPlacement(PlanetPropsBuilder.YardPoint, Quaternion.Euler(0, 90, 0), true);
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Cobalt"), PlanetPropsBuilder.YardPoint + new Vector3(1.5f, 0, 0), Quaternion.identity);
            game.RunFor(1f);
            Assert.Contains("ItemName: Iron", game.Devices.Screen());
            return game;
        }

        private static string[] Backpack(GameSession game)
        {
            // Maps each item in the backpack to its group id, in inventory order.
            return game.Player.GetPlayerBackpack().GetInventory().GetInsideWorldObjects().Select(wo => wo.GetGroup().GetId()).ToArray();
        }
    }
}
