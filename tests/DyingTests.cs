/*
 * Puts a player holding two irons and a cobalt at a chosen spot with a chosen dying setting, and
 * watches gauges, position and inventories. Join writes the save with PlayerSave.Text and waits
 * for the player to join. Respawning is detected by position alone: z under 510 or over 480,
 * depending on the test, marks the pod. A canister left behind is found as the first world object
 * of the Canister group.
 */
using System.IO;
using System.Linq;
using SpaceCraft.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace SpaceCraft.Tests
{
    // A fall from high enough hurts, a damage zone hurts each second, a gauge at zero kills after the dying time;
    // DyingConsequencesHandler then applies the setting and the player respawns in the pod with the gauges it sets.
    public class DyingTests
    {
        [Fact]
        public void DyingInTheDamageZoneLeavesSomeItemsInACanisterThatGoesOnceEmptiedAndThePlayerRespawnsInThePod()
        {
            using GameSession game = Join(PlanetPropsBuilder.DamageZonePosition + new Vector3(-0.5f, 0, 0), "DropSomeItems");
            PlayerGaugesHandler gauges = game.Player.GetGaugesHandler();
            // Health 15 drains to zero within ten seconds in the damage zone, and respawn follows
            // within ten more.
            Assert.True(game.RunUntil(() => gauges.GetPlayerHealthValue() == 0f, 10f));
            Assert.True(game.RunUntil(() => game.Player.transform.position.z < 510f, 10f));

            game.RunFor(0.5f);
            Assert.Contains("HoverText: You died: some items were left in a canister", game.Devices.Screen());
            // After respawning, health sits between 29 and 30.
            Assert.InRange(gauges.GetPlayerHealthValue(), 29f, 30f);
            Assert.Empty(game.Player.GetPlayerBackpack().GetInventory().GetInsideWorldObjects());
            WorldObject canister = WorldObjectsHandler.Instance.GetFirstWorldObjectOfGroup(GroupsHandler.GetGroupViaId("Canister"));
            // The canister holds all three carried items, and the backpack is empty.
            Assert.Equal(3, InventoriesHandler.Instance.GetInventoryById(canister.GetLinkedInventoryId()).GetInsideWorldObjects().Count);

            // About 5.5 s of walking forward and then looking down turns the player toward the
            // canister before Action opens it.
            game.Devices.Move(0, 1);
            game.RunFor(5.5f);
            game.Devices.Move(0, 0);
            game.Devices.Look(0, -167);
            game.RunFor(0.5f);
            game.Devices.Tap("Action");
            // MoveAll empties the canister into the backpack, and the empty canister then
            // disappears.
            Assert.True(game.Devices.Click("Container/InventoryDisplayer(Clone)/Icons/MoveAll"));
            game.RunFor(1f);
            Assert.Equal(3, game.Player.GetPlayerBackpack().GetInventory().GetInsideWorldObjects().Count);
            Assert.Null(WorldObjectsHandler.Instance.GetFirstWorldObjectOfGroup(GroupsHandler.GetGroupViaId("Canister")));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void WalkingIntoThePitUnderTheTerrainRespawnsThePlayerInThePodWithItsItems()
        {
            using GameSession game = Join(PlanetPropsBuilder.PitPosition + new Vector3(-36, 12, 0), "DropAllItems", 100);
            // The player starts 36 m beside the pit and 12 m up, and walks forward until the
            // respawn puts them past z 480 in the pod.
            game.Devices.Move(0, 1);
            Assert.True(game.RunUntil(() => game.Player.transform.position.z > 480f, 30f), "player at " + game.Player.transform.position);
            game.Devices.Move(0, 0);
            // The pit does not drop anything: all three items are still carried despite
            // DropAllItems.
            Assert.Equal(3, game.Player.GetPlayerBackpack().GetInventory().GetInsideWorldObjects().Count);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void AHighFallHurtsAndDyingLosesAllItemsOrTheHardcoreSaveAsTheSettingSays()
        {
            using (GameSession game = Join(PlanetPropsBuilder.SpireTop, "DropAllItems", 100))
            {
                // At the spire top with full health, the player waits 1.5 s, walks off for one
                // second and lands below y 20.1.
                game.RunFor(1.5f);
                game.Devices.Move(0, 1);
                game.RunFor(1f);
                game.Devices.Move(0, 0);
                Assert.True(game.RunUntil(() => game.Player.transform.position.y < 20.1f, 5f));
                game.RunFor(0.5f);
                // The fall costs about 20 of the 100 health.
                Assert.InRange(game.Player.GetGaugesHandler().GetPlayerHealthValue(), 79f, 80f);
            }
            // Starting at 5 health in the damage zone, the player dies and respawns within 15 s.
            // With DropAllItems, the items are gone and no canister is made.
            using (GameSession game = Join(PlanetPropsBuilder.DamageZonePosition, "DropAllItems", 5))
            {
                Assert.True(game.RunUntil(() => game.Player.transform.position.z < 510f, 15f));
                Assert.Empty(game.Player.GetPlayerBackpack().GetInventory().GetInsideWorldObjects());
                Assert.Null(WorldObjectsHandler.Instance.GetFirstWorldObjectOfGroup(GroupsHandler.GetGroupViaId("Canister")));
                Assert.Empty(game.Exceptions);
            }
            // With DeleteSaveFile, the game goes back to the Intro scene and removes the save from
            // disk.
            using (GameSession game = Join(PlanetPropsBuilder.DamageZonePosition, "DeleteSaveFile", 5))
            {
                Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "Intro", 15f));
                Assert.False(File.Exists(game.SaveFilePath("dying")));
                Assert.Empty(game.Exceptions);
            }
        }

        private static GameSession Join(Vector3 position, string dying, float health = 15)
        {
            // Health defaults to 15, low enough that the damage zone kills within the test's
            // waits.
            GameSession game = GameSession.StartWithSaveFile("dying", PlayerSave.Text(position, 100, 100, health, new[] { "Iron", "Iron", "Cobalt" }, new string[0], 1, dying));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            return game;
        }
    }
}
