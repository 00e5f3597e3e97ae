/*
 * Each test starts through Play on a save built by SaveFiles.World, with the given unit levels and
 * a row of buildings. It waits for the player to join and may place more buildings with Place.
 * Place uses its own row, eight metres back from the spawn point on z, at the given x offset.
 * After some game seconds, a test reads unit rates, HUD texts, visuals or energy state. Text
 * returns an empty string for a UI text that is not shown, so conditions can poll it. Two tests
 * save through the pause menu and pick chunks of the file by splitting on '@'.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SpaceCraft.Host;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

namespace SpaceCraft.Tests
{
    // The buildings' unit generation raises the world units while the base has energy, the stages follow the
    // terraformation value, the HUD and the terraformation screens show them, the save keeps them; machines run on energy.
    public class TerraformationTests
    {
        [Fact]
        public void BuildingsRaiseTheUnitsPastAStageThatTheHudShowsAndTheSaveKeeps()
        {
            using GameSession game = Play("j12", "\"unitHeatLevel\":174995",
                "EnergyGenerator1", "EnergyGenerator1", "Heater1", "Drill1", "ScreenTerraStage", "ScreenTerraformation");
            game.RunFor(30f);

            WorldUnitsHandler units = Managers.GetManager<WorldUnitsHandler>();
            // 0.5/s is the heater's 0.3 plus the drill's 0.2, using the rates the gating test
            // measures.
            Assert.Equal(0.5f, units.GetUnit(DataConfig.WorldUnitType.Terraformation).GetCurrentValuePersSec(), 3);
            // Thirty seconds adds about 9 heat and 6 pressure. Heat near 175004 shows as 175.00
            // nK, and the sum near 175010 as 175.01 kTi.
            Assert.Equal("175.00 nK", Text("UnitHeat"));
            Assert.Equal("175.01 kTi", Text("UnitTerraformation"));
            Assert.Equal("Blue sky", Text("CurrentStage"));
            Assert.Equal("Clouds", Text("NextStage"));
            Assert.Equal("175.00 nK", Text("CanvasNoBiomass/LevelHeat"));
            Assert.Null(PlayerDevices.FindUi("CanvasBiomass"));

            game.Tap("Escape");
            Assert.True(game.Devices.Click("UiWindowPause/Save"));
            // Chunk 0 of the save file is the world state.
            JsonableWorldState saved = JsonUtility.FromJson<JsonableWorldState>(File.ReadAllText(game.SaveFilePath("j12")).Split('@')[0]);
            // The ranges leave room for the few seconds between the HUD read and the save.
            Assert.InRange(saved.unitHeatLevel, 175001f, 175005f);
            Assert.InRange(saved.unitPressureLevel, 4f, 6f);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void HeatPressureAndOxygenGrowOnlyWhileTheBaseHasEnergyAndPlantsGrowAnyway()
        {
            using GameSession game = Play("gating", "", "Heater1", "Drill1", "Vegetube1");
            game.RunFor(5f);
            WorldUnitsHandler units = Managers.GetManager<WorldUnitsHandler>();
            // The rates are read in a fixed order: heat, pressure, oxygen, plants.
            float[] Rates() => new[] { DataConfig.WorldUnitType.Heat, DataConfig.WorldUnitType.Pressure, DataConfig.WorldUnitType.Oxygen, DataConfig.WorldUnitType.Plants }
                .Select(type => units.GetUnit(type).GetCurrentValuePersSec()).ToArray();
            // Only plants grow without energy.
            Assert.Equal(new[] { 0f, 0f, 0f, 0.2f }, Rates());
            Assert.Equal(0f, units.GetUnit(DataConfig.WorldUnitType.Heat).GetValue());

            Place("EnergyGenerator1", 0);
            game.RunFor(1.5f);
            // One generator is not enough: every rate except plants stays at zero.
            Assert.Equal(new[] { 0f, 0f, 0f, 0.2f }, Rates());
            Place("EnergyGenerator1", 3);
            game.RunFor(1.5f);
            // With the second generator, all three energy-bound units start growing.
            Assert.Equal(new[] { 0.3f, 0.2f, 0.15f, 0.2f }, Rates());
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void MultipliersOfAUnitAddUpAndMultiplyTheGenerationOfItsBuildings()
        {
            using GameSession game = Play("multipliers", "", "EnergyGenerator1", "EnergyGenerator1", "Vegetube1");
            Place("SpaceMultiplierOxygen", 0);
            Place("SpaceMultiplierOxygen", 3);
            game.RunFor(3f);
            WorldUnit oxygen = Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Oxygen);
            // The two multipliers are found by group. Any order works, since the test only needs
            // them to be different buildings.
            WorldObject[] multipliers = WorldObjectsHandler.Instance.GetConstructedWorldObjects().Where(wo => wo.GetGroup().GetId() == "SpaceMultiplierOxygen").ToArray();
            float RateWithARocketIn(WorldObject multiplier)
            {
                // Puts one RocketOxygen1 in the multiplier's linked inventory. The callback's
                // result is not used.
                InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId("RocketOxygen1"), InventoriesHandler.Instance.GetInventoryById(multiplier.GetLinkedInventoryId()), (success, id) => { });
                game.RunFor(1.5f);
                return oxygen.GetCurrentValuePersSec();
            }

            // 0.15/s is the vegetube's rate. It is still 0.15 with one rocket, 0.30 with two in
            // different buildings and 0.45 with three. The factors add up across buildings, 1 + 1
            // + 1, and the sum multiplies the 0.15.
            Assert.Equal(0.15f, oxygen.GetCurrentValuePersSec(), 3);
            Assert.Equal(0.15f, RateWithARocketIn(multipliers[0]), 3);
            Assert.Equal(0.3f, RateWithARocketIn(multipliers[1]), 3);
            Assert.Equal(0.45f, RateWithARocketIn(multipliers[0]), 3);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void StagesFollowTheTerraformationValueInOrderFromEachStartValue()
        {
            using GameSession game = Play("stages", "", "ScreenTerraStage");
            WorldUnit terraformation = Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Terraformation);
            TerraformStagesHandler stages = Managers.GetManager<TerraformStagesHandler>();
            string Stages(float value)
            {
                // Sets the total directly, then runs a little over a second before the stages
                // handler is read.
                terraformation.SetCurrentTotalValue(value);
                game.RunFor(1.1f);
                TerraformStage next = stages.GetNextGlobalStage();
                // When there is no next stage, the string ends right after '>'.
                return stages.GetCurrentGlobalStage().GetTerraId() + ">" + (next != null ? next.GetTerraId() + " " + stages.GetNextGlobalStageCompletion() : "");
            }

            Assert.Equal("TerraStart>BlueSky 0", Stages(0));
            // 140000 is 80% of BlueSky's 175000, so completion reads 80.
            Assert.Equal("TerraStart>BlueSky 80", Stages(140000));
            Assert.Equal("BlueSky>Clouds 0", Stages(175000));
            Assert.Equal("Clouds>Rain 50", Stages(612500));
            // Past the last stage, the stage screen shows its done container.
            Assert.Equal("BreathableAtmosphere>", Stages(2600000000));
            Assert.True(Object.FindFirstObjectByType<ScreenTerraStage>().doneContainer.activeSelf);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void MachinesStopWithoutEnergyTheHudAlertsAndTheyRestartWithIt()
        {
            using GameSession game = Play("j13", "", "EnergyGenerator1", "Drill1", "OreExtractor1");
            game.RunFor(3f);
            // Exactly one energy-requiring object named Drill1 must exist.
            RequireEnergy drill = Object.FindObjectsByType<RequireEnergy>(FindObjectsSortMode.None).Single(machine => machine.name.StartsWith("Drill1"));
            Light lamp = drill.GetComponentInChildren<Light>();
            AudioSource sound = drill.GetComponentInChildren<AudioSource>();
            MachineGenerator extractor = Object.FindFirstObjectByType<MachineGenerator>();
            Assert.True(lamp.enabled && !sound.mute && extractor.enabled);

            // A heater at x 0 overloads the single generator.
            Place("Heater1", 0);
            game.RunFor(2.5f);
            Assert.Equal("Not enough energy ", Text("HoverText"));
            // Without energy, the drill's light goes off, its sound is muted and the extractor is
            // disabled.
            Assert.True(!lamp.enabled && sound.mute && !extractor.enabled);
            // The alert clears within five seconds, then returns within 45 seconds while energy is
            // still short.
            Assert.True(game.RunUntil(() => Text("HoverText") == "", 5f));
            Assert.True(game.RunUntil(() => Text("HoverText").StartsWith("Not"), 45f), "AlertNoEnergy does not nag");

            // A second generator at x 3 brings the energy back.
            Place("EnergyGenerator1", 3);
            game.RunFor(2.5f);
            Assert.Equal("Energy restored ", Text("HoverText"));
            Assert.True(lamp.enabled && !sound.mute && extractor.enabled);
            Assert.Empty(game.Exceptions);
        }

        // The energy screen opens the energy window: what the generators gain, what the machines spend, what is left,
        // and a line for each group; with more spent than gained a warning instead of what is left.
        [Fact]
        public void EnergyScreenShowsTheEnergyGainedSpentAndLeftAndEachGroupsLine()
        {
            using GameSession game = Play("energy", "", "EnergyGenerator1", "EnergyGenerator1", "Heater1");
            // The screen goes two metres ahead of the player, so Action after the wait opens it.
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("ScreenEnergy"), game.Player.transform.position + game.Player.transform.forward * 2, Quaternion.identity);
            game.RunFor(3f);
            game.Tap("Action");
            string screen = game.Devices.Screen();
            // Two turbines gain 1 kW each, and the heater spends 1 kW, leaving a net 1 kW.
            Assert.Contains("Gained: 2 kW\nSpent: 1 kW\nNet: 1 kW\n", screen);
            Assert.Contains("Name: Wind turbine\nQuantity: 2\nLabel: 2 kW\nName: Heater\nQuantity: 1\nLabel: -1 kW\n", screen);

            game.Tap("Escape");
            Place("Heater1", 0);
            Place("Heater1", 3);
            game.RunFor(2f);
            game.Tap("Action");
            screen = game.Devices.Screen();
            // With three heaters, 3 kW spent is more than the 2 kW gained. A NoEnergy line takes
            // the place of the net.
            Assert.Contains("Spent: 3 kW\nNoEnergy: Not enough energy\n", screen);
            Assert.Contains("Name: Heater\nQuantity: 3\nLabel: -3 kW\n", screen);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void MusicStartsAfterItsDelayWithATrackOfTheStageAndChangesAsCoded()
        {
            using GameSession game = Play("j32", "\"unitHeatLevel\":175000");
            AudioSource music = Managers.GetManager<MusicsHandler>().GetComponent<AudioSource>();
            string first = music.clip.name;
            Assert.Equal(0f, music.time);
            game.RunFor(3f);
            // Three seconds in, the track has played for between 0.5 and 2.5 s, so it began after
            // a delay.
            Assert.InRange(music.time, 0.5f, 2.5f);
            Assert.True(game.RunUntil(() => music.clip.name != first, 200f));
            HashSet<string> played = new HashSet<string> { first, music.clip.name };
            // Each of eight taps must switch the track.
            for (int i = 0; i < 8; i++)
            {
                string playing = music.clip.name;
                game.Tap("TogglePlayerNames");
                Assert.NotEqual(playing, music.clip.name);
                played.Add(music.clip.name);
            }
            // Across all changes, only two tracks ever play.
            Assert.Equal(new[] { "PrimeTheme", "PrimeWind" }, played.OrderBy(name => name));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void PlanetLooksFollowTheStageTheNightAndTheBrightnessAndWaterCutsTheDrillsEnergy()
        {
            using GameSession game = Play("j31", "\"unitHeatLevel\":45000000", "EnergyGenerator1", "EnergyGenerator1");
            // The x offset makes the drill's x equal the lake centre's x.
            Place("Drill1", PlanetVisualsBuilder.LakeCenter.x - PlanetSceneBuilder.SpawnPoint.x);
            game.RunFor(5f);
            EnvironmentUpdater environment = Managers.GetManager<EnvironmentUpdater>();
            Assert.Equal(game.Boot.Assets.Planet.envDataEnd.fogColor, RenderSettings.fogColor);
            Assert.Equal(1.2f, environment.mainLight.intensity);
            Assert.Equal(13.04f, GameObject.Find("LakeWater").transform.position.y, 2);
            Assert.Null(GameObject.Find("LakeIce"));
            Assert.Equal(5f, GameObject.Find("Clouds").GetComponent<ParticleSystem>().emission.rateOverTime.constant);
            Assert.Equal(0.14f, game.Boot.Assets.Visuals.Water.GetFloat("_Clearness"), 2);
            Assert.Equal(0, Managers.GetManager<TerrainVisualsHandler>().GetTerrainLayerData(0).GetColorBaseLerp());
            // Two generators are up, yet the drill in the water adds no pressure.
            Assert.Equal(0f, Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Pressure).GetCurrentValuePersSec());
            // The light falls below 0.5 within two minutes as night comes.
            Assert.True(game.RunUntil(() => environment.mainLight.intensity < 0.5f, 120f), "no night falls");

            game.Tap("Escape");
            game.RunFor(0.5f);
            Assert.True(game.Devices.Click("UiWindowPause/Options"));
            PlayerDevices.FindUi("UiWindowOptions/Brightness").GetComponent<Slider>().value = 1f;
            Assert.True(game.Devices.Click("UiWindowOptions/Apply"));
            // After Apply, the brightness slider at 1 is read back as the volume's post exposure.
            environment.globalVolume.profile.TryGet(out ColorAdjustments adjustments);
            Assert.Equal(1f, adjustments.postExposure.value);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void TerrainMossesFromTheMossStageAndTheSaveKeepsItsLayers()
        {
            using GameSession game = Play("moss", "\"unitHeatLevel\":150000000");
            TerrainVisualsHandler terrain = Managers.GetManager<TerrainVisualsHandler>();
            // Polls up to fifteen seconds for the first layer's lerp to reach 41.
            Assert.True(game.RunUntil(() => terrain.GetTerrainLayerData(0).GetColorBaseLerp() == 41, 15f));

            game.Tap("Escape");
            Assert.True(game.Devices.Click("UiWindowPause/Save"));
            // Chunk 8 of the save file holds the terrain layer.
            JsonableTerrainLayer saved = JsonUtility.FromJson<JsonableTerrainLayer>(File.ReadAllText(game.SaveFilePath("moss")).Split('@')[8]);
            Assert.Equal("Sand", saved.layerId);
            Assert.Equal(41, saved.colorBaseLerp);
            Assert.Empty(game.Exceptions);
        }

        // A game on a save file that holds these unit levels and buildings, once the player is in the world.
        private static GameSession Play(string saveName, string unitLevels, params string[] buildings)
        {
            // The save file is written with these units and buildings before the game starts.
            GameSession game = GameSession.StartWithSaveFile(saveName, SaveFiles.World(unitLevels, buildings));
            // The assert fails the test if the player has not joined within sixty seconds.
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            return game;
        }

        // A building placed as the player's construction places it, beside the spawn point.
        private static void Place(string groupId, float x)
        {
            // Returns at once. Callers run game time before checking the new building.
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId(groupId), PlanetSceneBuilder.SpawnPoint + new Vector3(x, 0, -8), Quaternion.identity);
        }

        private static string Text(string name)
        {
            GameObject shown = PlayerDevices.FindUi(name);
            // A missing UI object gives an empty string, so callers can compare without a null
            // check.
            return shown != null ? shown.GetComponent<TextMeshProUGUI>().text : "";
        }
    }
}
