/*
 * Equips and unequips items by clicking them in the backpack and equipment windows. The tests then
 * read what each item changes: backpack size, oxygen maximum, multitool modes and light, compass
 * band, map window, jetpack height and oxygen drain. Join builds a save at the yard point with the
 * given backpack and waits 1.5 s after joining so the player is settled. Taking an item out is
 * checked to undo its change, so every test runs equip and unequip in that order.
 */
using System.Linq;
using SpaceCraft.Host;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    // An item put into the equipment changes what it changes (PlayerEquipment), and taking it out reverts it;
    // the multitool's mode cycles with the scroll input, its light toggles with its input while a light chip allows;
    // the map input opens the map only with the map chip on.
    public class EquipmentTests
    {
        // The equipment expansion leaves room for one more piece beyond its own slot: the compass after the four others.
        [Fact]
        public void EquippingGrowsTheBackpackAndOxygenAddsTheDeconstructModeAndTheLightThatGoesWithItsChip()
        {
            string[] items = { "EquipmentIncrease1", "Backpack1", "OxygenTank1", "MultiDeconstruct", "MultiToolLight2", "HudCompass" };
            using GameSession game = Join(items);
            PlayerMainController player = game.Player;
            game.Devices.Tap("OpenInventory");
            foreach (string item in items)
            {
                // A click in the backpack grid moves the item into the equipment. The 0.2 s pause
                // lets each change apply before the next click.
                Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/" + item));
                game.RunFor(0.2f);
            }
            Assert.NotNull(PlayerDevices.FindUi("CompassBand"));
            // 16 slots with Backpack1 worn against 12 without, so Backpack1 adds four.
            Assert.Equal(16, player.GetPlayerBackpack().GetInventory().GetSize());
            // OxygenTank1 raises the oxygen gauge's maximum to 125.
            Assert.Equal(125f, PlayerGauge<PlayerGaugeOxygen>.Instance.gaugeSlider.maxValue);
            game.Devices.Tap("Escape");
            game.RunFor(0.5f);

            MultiToolScreen screen = player.GetComponentInChildren<MultiToolScreen>();
            // Scrolling once shows the deconstruct mode that MultiDeconstruct adds. A second
            // scroll, after 0.5 s, comes back to the default mode, so only two modes cycle.
            game.Devices.Scroll(-1);
            Assert.Equal("MultiToolDeconstruct", screen.imageContainer.sprite.name);
            game.RunFor(0.5f);
            game.Devices.Scroll(-1);
            Assert.Equal("MultiToolDefault", screen.imageContainer.sprite.name);
            // With MultiToolLight2 worn, ToggleLight turns on the tier-two light.
            game.Devices.Tap("ToggleLight");
            Assert.True(player.GetMultitool().GetMultiToolLight().toolLightT2.activeSelf);

            game.Devices.Tap("OpenInventory");
            // Removing the light chip turns its light off, and removing Backpack1 brings the size
            // back to 12.
            Assert.True(game.Devices.Click("Equipment/InventoryDisplayer(Clone)/Grid/MultiToolLight2"));
            Assert.True(game.Devices.Click("Equipment/InventoryDisplayer(Clone)/Grid/Backpack1"));
            game.RunFor(0.2f);
            game.Devices.Tap("Escape");
            Assert.False(player.GetMultitool().GetMultiToolLight().toolLightT2.activeSelf);
            Assert.Equal(12, player.GetPlayerBackpack().GetInventory().GetSize());
            game.Devices.Tap("ToggleLight");
            // Without a chip, ToggleLight only shows a hover text.
            Assert.Contains("HoverText: No light chip", game.Devices.Screen());
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void TheJetpackLiftsAndTheCompassAndTheMapShowUntilTheyAreTakenOff()
        {
            string[] items = { "Jetpack1", "HudCompass", "MapChip" };
            using GameSession game = Join(items);
            // Before the map chip is worn, ShowMap opens no window.
            game.Devices.Tap("ShowMap");
            Assert.Null(PlayerDevices.FindUi("UiWindowMap"));
            game.Devices.Tap("OpenInventory");
            Assert.All(items, item => Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/" + item)));
            game.Devices.Tap("Escape");
            Assert.NotNull(PlayerDevices.FindUi("CompassBand"));
            game.RunFor(0.2f);
            game.Devices.Tap("ShowMap");
            game.RunFor(0.2f);
            Assert.NotNull(PlayerDevices.FindUi("UiWindowMap"));
            game.Devices.Tap("Escape");
            // Wearing the jetpack, the player rises more than 3 m.
            Assert.True(JumpAndJetpack(game) > 3f);

            game.Devices.Tap("OpenInventory");
            Assert.All(items, item => Assert.True(game.Devices.Click("Equipment/InventoryDisplayer(Clone)/Grid/" + item)));
            game.Devices.Tap("Escape");
            Assert.Null(PlayerDevices.FindUi("CompassBand"));
            game.RunFor(0.2f);
            game.Devices.Tap("ShowMap");
            game.RunFor(0.2f);
            Assert.Null(PlayerDevices.FindUi("UiWindowMap"));
            // Without it, only the plain jump's height remains, under 1.5 m.
            Assert.True(JumpAndJetpack(game) < 1.5f);
            Assert.Empty(game.Exceptions);
        }

        // Halfway from the thin atmosphere to the breathable one (1.8 GTi), the rebreather halves the outside drain (1.9/s).
        [Fact]
        public void TheRebreatherHalvesTheOutsideOxygenDrainHalfwayToABreathableAtmosphere()
        {
            string save = PlayerSave.Text(PlanetPropsBuilder.YardPoint, 100, 100, 100, new[] { "Rebreather1" }, new string[0]);
            using GameSession game = GameSession.StartWithSaveFile("rebreather", save.Replace("\"unitHeatLevel\":0.0", "\"unitHeatLevel\":1800000000.0"));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.RunFor(1.5f);
            game.Devices.Tap("OpenInventory");
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/Rebreather1"));
            game.Devices.Tap("Escape");
            // Drain is measured with the rebreather first and then after removing it, so both
            // readings come from the same spot and time.
            float withRebreather = OxygenDrainedIn10Seconds(game);
            game.Devices.Tap("OpenInventory");
            Assert.True(game.Devices.Click("Equipment/InventoryDisplayer(Clone)/Grid/Rebreather1"));
            game.Devices.Tap("Escape");
            float without = OxygenDrainedIn10Seconds(game);

            // Each range runs from 80% of the expected loss to 0.2 above it. With the rebreather
            // that is 7.6 to 9.7, and without it 15.2 to 19.2, allowing for ticks lost to frame
            // timing.
            Assert.InRange(withRebreather, 0.95f * 10 * 0.8f, 0.95f * 10 + 0.2f);
            Assert.InRange(without, 1.9f * 10 * 0.8f, 1.9f * 10 + 0.2f);
            Assert.Empty(game.Exceptions);
        }

        // The oxygen lost in ten seconds outside (the gauges tick every 0.2 s: four or five ticks a second, as frames fall).
        private static float OxygenDrainedIn10Seconds(GameSession game)
        {
            // One second first lets the equipment change take effect before the start value is
            // read.
            game.RunFor(1f);
            float oxygen = game.Player.GetGaugesHandler().GetPlayerOxygenValue();
            game.RunFor(10f);
            return oxygen - game.Player.GetGaugesHandler().GetPlayerOxygenValue();
        }

        // Jumps, presses jump again in the air and holds it for two seconds; how high the player got above the ground.
        internal static float JumpAndJetpack(GameSession game)
        {
            // Two seconds let the player land, so the ground height is read standing.
            game.RunFor(2f);
            float ground = game.Player.transform.position.y;
            float highest = ground;
            game.Devices.Tap("Jump");
            game.RunFor(0.1f);
            game.Devices.Tap("Jump");
            game.RunFor(0.05f);
            game.Devices.Press("Jump");
            // Twenty steps of 0.1 s sample the height over the two seconds the jump is held,
            // keeping the highest point.
            for (int i = 0; i < 20; i++)
            {
                game.RunFor(0.1f);
                highest = Mathf.Max(highest, game.Player.transform.position.y);
            }
            game.Devices.Release("Jump");
            return highest - ground;
        }

        private static GameSession Join(params string[] backpack)
        {
            // Every test uses the same save name, and each session gets its own temporary folder.
            GameSession game = GameSession.StartWithSaveFile("equipment", PlayerSave.Text(PlanetPropsBuilder.YardPoint, 100, 100, 100, backpack, new string[0]));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.RunFor(1.5f);
            return game;
        }
    }
}
