using System;
using System.Collections.Generic;
using System.Linq;
using Galaxy.Api;
using SpaceCraft.Host;
using TMPro;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    // J14 unlocking, J15 story events and messages, J16 achievements, J17 tutorial: what the player sees of them.
    public class ProgressTests
    {
        // J16: the achievements of the stage reached, a building built, an item found and a place walked into are asked
        // of the platforms (Steam is not running: not asked; GOG has no one signed in: refused, and the game goes on).
        [Fact]
        public void AchievementsOfTheBlueSkyAnExtractorADnaSequenceAndAPlaceWalkedInto()
        {
            using GameSession game = Play("j16", 180000);
            int before = GalaxyInstance.Stats().AchievementsAsked.Count;
            Build("OreExtractor1", PlanetSceneBuilder.SpawnPoint + new Vector3(0, 0, 8));
            InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId("DNASequence"), game.Player.GetPlayerBackpack().GetInventory());

            game.Devices.Move(0, 1);
            Assert.True(game.RunUntil(() => game.Player.transform.position.x > StoryPlacesBuilder.AchievementPlace.x, 30f), "player at " + game.Player.transform.position);
            game.Devices.Move(0, 0);
            game.RunFor(6f);
            string[] asked = GalaxyInstance.Stats().AchievementsAsked.Skip(before).OrderBy(id => id).ToArray();
            Assert.Equal(new[] { "CRAFT_DNASEQUENCE", "CRAFT_OREEXCTRACTOR", "LOCATION_DOOR", "REACH_BLUE_SKY" }, asked);
            Assert.Empty(game.Exceptions);
        }

        // J17: the planet's tutorial lines tick as the player gets an oxygen tank, equips it and a container stands in
        // the world; a tick is heard once the tutorial has run a while.
        [Fact]
        public void TutorialTicksItsLinesAsThePlayerGetsAndEquipsATankAndBuilds()
        {
            using GameSession game = GameSession.Start("j17");
            game.RunFor(1f);
            Assert.Equal(new[] { "Craft: Oxygen tank", "Equip: Oxygen tank", "Craft: Container", "Reach a blue sky: 175.00 kTi" }, TutorialLines());

            InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId("OxygenTank1"), game.Player.GetPlayerBackpack().GetInventory());
            game.RunFor(5f);
            Assert.Equal(new[] { "Equip: Oxygen tank", "Craft: Container", "Reach a blue sky: 175.00 kTi" }, TutorialLines());
            AudioSource uiAudio = GameObject.Find("UiAudio").GetComponent<AudioSource>();
            Assert.False(uiAudio.isPlaying);

            game.Tap("OpenInventory");
            game.RunFor(0.1f);
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/OxygenTank1"));
            game.RunFor(0.6f);
            Assert.Equal(new[] { "Craft: Container", "Reach a blue sky: 175.00 kTi" }, TutorialLines());
            Assert.True(uiAudio.isPlaying);
            Assert.Empty(game.Exceptions);
        }

        // J17: a building in the world ticks its line at once (no sound so early); a blue sky ends the tutorial.
        [Fact]
        public void TutorialTicksABuildingAtOnceAndEndsWithTheBlueSky()
        {
            using GameSession game = Play("tutorial", 174950);
            Build("Container1", PlanetSceneBuilder.SpawnPoint + new Vector3(0, 0, 8));
            game.RunFor(1f);
            Assert.Equal(new[] { "Craft: Oxygen tank", "Equip: Oxygen tank", "Reach a blue sky: 175.00 kTi" }, TutorialLines());
            Assert.False(GameObject.Find("UiAudio").GetComponent<AudioSource>().isPlaying);

            Build("EnergyGenerator1", PlanetSceneBuilder.SpawnPoint + new Vector3(-6, 0, 8));
            Build("Heater1", PlanetSceneBuilder.SpawnPoint + new Vector3(-9, 0, 8));
            Assert.True(game.RunUntil(() => Managers.GetManager<TutorialHandler>() == null, 600f));
            Assert.Empty(TutorialLines());
            Assert.Empty(game.Exceptions);
        }

        // A save file as JSONExport writes it, of a world at that heat (the terraformation), with those story events
        // launched and groups unlocked: a new game's otherwise (the escape pod, no player yet).
        private static string SaveFile(float heat, string storyEvents = "", string unlockedGroups = "")
        {
            string events = string.Join("|", storyEvents.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(id => "{\"stringId\":\"" + id + "\"}"));
            return "{\"unitHeatLevel\":" + heat + ",\"unlockedGroups\":\"" + unlockedGroups + "\"}@@{\"id\":209345717,\"gId\":\"EscapePod\",\"pos\":\"500,20,500\",\"rot\":\"0,0.7071068,0,0.7071068\"}@{\"id\":1,\"woIds\":\"\",\"size\":12}|{\"id\":2,\"woIds\":\"\",\"size\":4}@{}@@"
                + events + "@{\"planetId\":\"Prime\",\"modifierTerraformationPace\":1.0,\"modifierPowerConsumption\":1.0,\"modifierGaugeDrain\":1.0,"
                + "\"modifierMeteoOccurence\":1.0,\"modifierMultiplayerTerraformationFactor\":1.0,\"mode\":\"Standard\",\"dyingConsequencesLabel\":\"DropSomeItems\","
                + "\"startLocationLabel\":\"Standard\",\"hasPlayedIntro\":true}@@";
        }

        private static GameSession Play(string saveName, float heat, string storyEvents = "", string unlockedGroups = "")
        {
            GameSession game = GameSession.StartWithSaveFile(saveName, SaveFile(heat, storyEvents, unlockedGroups));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f), string.Join("\n", game.Exceptions));
            return game;
        }

        // A building standing in the world (as built by a player).
        private static void Build(string groupId, Vector3 position)
        {
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId(groupId), position, Quaternion.identity);
        }

        private static IEnumerable<string> TutorialLines()
        {
            return UnityEngine.Object.FindObjectsByType<InformationDisplayer>(FindObjectsSortMode.None).Select(line => line.textPlaceHolder.text);
        }
    }
}
