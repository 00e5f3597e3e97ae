/*
 * Each test builds a save text, joins it through Join and then drives the simulated devices (look,
 * move, tap, right-click) while advancing game time with RunFor or RunUntil. It then reads the
 * gauge values, the HUD sliders and the rendered screen text. The using declaration disposes the
 * session when the test ends, and every test finishes by asserting that no exceptions were
 * recorded during play.
 */
using SpaceCraft.Host;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    // Oxygen, water and health drain by GaugesConsumptionHandler's rates times the settings' modifier, the HUD
    // gauges and their alerts follow; a breathable area refills oxygen, the pond quenches thirst through a water filter.
    public class VitalsTests
    {
        [Fact]
        public void OutsideOxygenDrainsTheLowAlertShowsAndTheBreathableAreaRefillsIt()
        {
            using GameSession game = Join(PlayerSave.Text(PlanetPropsBuilder.YardPoint, 40, 100, 100, new string[0], new string[0]));
            PlayerGaugesHandler gauges = game.Player.GetGaugesHandler();
            float oxygen = gauges.GetPlayerOxygenValue();
            game.RunFor(5f);
            // Five seconds costs about 9.5 oxygen, roughly 1.9 per second, and the ±0.4 window
            // absorbs frame timing.
            Assert.InRange(oxygen - gauges.GetPlayerOxygenValue(), 9.5f - 0.4f, 9.5f + 0.4f);
            // The HUD slider must equal the gauge exactly, not approximately.
            Assert.Equal(gauges.GetPlayerOxygenValue(), PlayerGauge<PlayerGaugeOxygen>.Instance.gaugeSlider.value);
            Assert.Contains("HoverText: Oxygen low", game.Devices.Screen());

            // Turn, walk forward for two seconds, stop, then wait one more second so the refill
            // can reach the cap before the slider is read.
            game.Devices.Look(-750, 0);
            game.Devices.Move(0, 1);
            game.RunFor(2f);
            game.Devices.Move(0, 0);
            game.RunFor(1f);
            Assert.Equal(100f, PlayerGauge<PlayerGaugeOxygen>.Instance.gaugeSlider.value);
            Assert.Empty(game.Exceptions);
        }

        // The creative toggle, on then off, gives the drain back; the same key opens the balancing window (the lake with
        // its stages).
        [Fact]
        public void TheDrainFollowsTheSettingsModifierAndThePondFillsWaterUpToItsMaximum()
        {
            using GameSession game = Join(PlayerSave.Text(PlanetPropsBuilder.PondPosition + new Vector3(-4, 0, 0), 100, 65, 100, new string[0], new[] { "WaterFilter" }, 0.5));
            PlayerGaugesHandler gauges = game.Player.GetGaugesHandler();
            // The key stays held through both toggles and the balancing window, and is released
            // only after Escape closes it.
            game.Devices.Press("DevSecretKey");
            game.Devices.Tap("TogglePlayMode");
            // Creative mode is switched on for half a second and then off again, so the drain
            // measured below must run at its normal rate once more.
            game.RunFor(0.5f);
            game.Devices.Tap("TogglePlayMode");
            game.Devices.Tap("ToggleBalancing");
            string balancing = game.Devices.Screen();
            Assert.Contains("window UiWindowBalancing", balancing);
            Assert.Contains("StageName: Blue sky", balancing);
            Assert.Contains("WaterInfos: LakeWater : Liquid water > Moss", balancing);
            game.Devices.Tap("Escape");
            game.Devices.Release("DevSecretKey");
            float water = gauges.GetPlayerThirstValue();
            float health = gauges.GetPlayerHealthValue();
            game.RunFor(10f);
            // Over ten seconds water falls by about 0.65 and health by about 0.3, each within
            // ±0.05.
            Assert.InRange(water - gauges.GetPlayerThirstValue(), 0.65f - 0.05f, 0.65f + 0.05f);
            Assert.InRange(health - gauges.GetPlayerHealthValue(), 0.3f - 0.05f, 0.3f + 0.05f);

            // Aims at the pond and waits half a second so the hover target updates before Action
            // is pressed.
            game.Devices.Look(0, -167);
            game.RunFor(0.5f);
            game.Devices.Tap("Action");
            game.RunFor(0.5f);
            // Starting from 65 minus the drain, one drink lifts thirst into 84–85, and a second
            // drink reaches the 100 cap.
            Assert.InRange(gauges.GetPlayerThirstValue(), 84f, 85f);
            game.Devices.Tap("Action");
            game.RunFor(0.5f);
            Assert.True(gauges.GetPlayerThirstValue() > 99.9f);
            game.Devices.Tap("Action");
            // Checked without advancing time, so the refusal text must appear on the same tap.
            Assert.Contains("HoverText: Already full", game.Devices.Screen());
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void RightClickedConsumablesRefillTheirGaugeAndTheFoodsEffectHalvesTheOxygenDrain()
        {
            using GameSession game = Join(PlayerSave.Text(PlanetPropsBuilder.YardPoint, 50, 50, 50, new[] { "WaterBottle1", "OxygenCapsule1", "Astrofood" }, new string[0]));
            PlayerGaugesHandler gauges = game.Player.GetGaugesHandler();
            game.Devices.Tap("OpenInventory");
            foreach (string item in new[] { "WaterBottle1", "OxygenCapsule1", "Astrofood" })
            {
                // RightClick returns false when no UI element exists at that path.
                Assert.True(game.Devices.RightClick("Backpack/InventoryDisplayer(Clone)/Grid/" + item));
                game.RunFor(0.2f);
            }
            Assert.Empty(game.Player.GetPlayerBackpack().GetInventory().GetInsideWorldObjects());
            // Each gauge started at 50, so thirst gains about 30 and health about 15.
            Assert.InRange(gauges.GetPlayerThirstValue(), 79f, 80f);
            Assert.InRange(gauges.GetPlayerHealthValue(), 64f, 65f);
            Assert.NotNull(PlayerDevices.FindUi("EffectVisual(Clone)"));
            float oxygen = gauges.GetPlayerOxygenValue();
            game.RunFor(10f);
            // The same ±0.4 window around 9.5 as the first test, but measured over ten seconds,
            // which means the drain rate is halved.
            Assert.InRange(oxygen - gauges.GetPlayerOxygenValue(), 9.5f - 0.4f, 9.5f + 0.4f);
            Assert.Empty(game.Exceptions);
        }

        // A food eaten just as the last effect ends gets its whole minute.
        [Fact]
        public void AFoodEatenAsTheLastEffectEndsLastsItsWholeMinute()
        {
            using GameSession game = Join(PlayerSave.Text(PlanetPropsBuilder.YardPoint, 100, 100, 50, new[] { "Astrofood", "Astrofood" }, new string[0]));
            game.Devices.Tap("OpenInventory");
            Assert.True(game.Devices.RightClick("Backpack/InventoryDisplayer(Clone)/Grid/Astrofood"));
            // RunUntil returns false if the effect visual is still shown after 65 seconds.
            Assert.True(game.RunUntil(() => PlayerDevices.FindUi("EffectVisual(Clone)") == null, 65f));
            Assert.True(game.Devices.RightClick("Backpack/InventoryDisplayer(Clone)/Grid/Astrofood"));
            // Forty-five seconds in, the new effect must still be showing rather than ending early
            // along with the previous one.
            game.RunFor(45f);
            Assert.NotNull(PlayerDevices.FindUi("EffectVisual(Clone)"));
            Assert.Empty(game.Exceptions);
        }

        private static GameSession Join(string saveText)
        {
            GameSession game = GameSession.StartWithSaveFile("vitals", saveText);
            // Fails the test if the player has not joined within 60 seconds.
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            // Lets the session settle for 1.5 seconds before tests read their starting values.
            game.RunFor(1.5f);
            return game;
        }
    }
}
