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
    // Unlocking, story events and messages, achievements and the tutorial: what the player sees of them.
    public class ProgressTests
    {
        // A blueprint chip decoded in the Blueprints window, opened at its screen, unlocks a group of the first tier
        // (the construction window then lists it), is used up and says so; the unlocked group is saved and loaded.
        [Fact]
        public void ChipDecodedAtTheBlueprintsScreenUnlocksAGroupThatIsSavedAndLoaded()
        {
            using GameSession game = GameSession.Start("j14");
            // The chip goes in first and the MultiBuild after it, so that after the decode only
            // the MultiBuild is left.
            Inventory backpack = Give(game, "BlueprintT1", "MultiBuild");
            Build("ScreenUnlockables", InFront(game));
            game.RunFor(3f);
            game.Tap("Action");
            Assert.Contains("window UiWindowBlueprints", game.Devices.Screen());
            Assert.True(game.Devices.Click("UiWindowBlueprints/Chips/Decode"));
            game.RunFor(1.5f);
            Assert.Contains("PopupText: New blueprint unlocked : Bed", game.Devices.Screen());
            // The chip is used up.
            Assert.Equal(new[] { "MultiBuild" }, backpack.GetInsideWorldObjects().Select(wo => wo.GetGroup().GetId()));

            game.Tap("OpenInventory");
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/MultiBuild"));
            game.Tap("Escape");
            game.RunFor(0.5f);
            game.Tap("OpenConstruction");
            // Only the unlocked Bed is listed, not the Chair of the same tier: one chip unlocks
            // one group.
            Assert.NotNull(PlayerDevices.FindUi("BaseBuilding/Grid/Bed1"));
            Assert.Null(PlayerDevices.FindUi("BaseBuilding/Grid/Chair1"));
            CloseAndSave(game);

            using GameSession second = game.Restart("j14");
            // After the reload, exactly the group unlocked by the chip is unlocked.
            Assert.Equal(new[] { "Bed1" }, UnlockedGroupsHandler.Instance.GetUnlockedGroups().Select(group => group.id));
            Assert.Empty(second.Exceptions);
        }

        // The unlockables graph shows the groups the terraformation unlocks, those under its value unlocked and the
        // others locked; passing a group's value unlocks it there and pops it up as a new unlockable; once there is biomass
        // the window's switch opens the biomass' page with its value.
        [Fact]
        public void PassingAGroupsValueUnlocksItInTheGraphAndPopsItUp()
        {
            using GameSession game = Play("tiers", 1990);
            Give(game, "BlueprintT1");
            Build("ScreenUnlockables", InFront(game));
            game.RunFor(3f);
            game.Tap("Action");
            // Each pair is a group's sprite name and whether it shows as locked. At heat 1990,
            // Desk1 is unlocked and Fabric1 is not.
            Assert.Equal(new[] { ("Desk1", false), ("Fabric1", true) }, Graph());
            Assert.False(GroupsHandler.GetGroupViaId("Fabric1").GetUnlockingInfos().GetIsUnlocked());

            Build("EnergyGenerator1", PlanetSceneBuilder.SpawnPoint + new Vector3(-6, 0, 8));
            Build("Heater1", PlanetSceneBuilder.SpawnPoint + new Vector3(-9, 0, 8));
            // The generator and the heater raise the heat until Fabric1's value is passed, within
            // 120 s.
            Assert.True(game.RunUntil(() => GroupsHandler.GetGroupViaId("Fabric1").GetUnlockingInfos().GetIsUnlocked(), 120f));
            game.RunFor(3f);
            Assert.Equal(new[] { ("Desk1", false), ("Fabric1", false) }, Graph());
            Assert.Contains("PopupText: New blueprint unlocked : Fabric", game.Devices.Screen());
            // With no biomass yet, the window has no switch.
            Assert.Null(PlayerDevices.FindUi("UiWindowBlueprints/ButtonsSwitch"));

            game.Tap("Escape");
            // The Vegetube brings the first biomass, which makes the switch appear.
            Build("Vegetube1", PlanetSceneBuilder.SpawnPoint + new Vector3(-12, 0, 8));
            game.RunFor(5f);
            game.Tap("Action");
            game.RunFor(0.5f);
            Assert.True(game.Devices.Click("UiWindowBlueprints/ButtonsSwitch/Biomass"));
            game.RunFor(0.5f);
            Assert.Contains("window UiWindowBiodome\n", game.Devices.Screen());
            Assert.Contains("UnitLabel: Biomass\nUnitValue: 1 g\n", game.Devices.Screen());
            Assert.Empty(game.Exceptions);
        }

        // A chip linked to a group unlocks that one; a plain chip unlocks the first tier before the second; with
        // nothing left to unlock a chip says so and stays.
        [Fact]
        public void ChipsUnlockTheirLinkedGroupThenTheTiersInOrderThenSayNothingIsLeft()
        {
            using GameSession game = GameSession.Start("chips");
            Inventory backpack = Give(game, "BlueprintT1", "BlueprintT1", "BlueprintT1");
            // The first chip is linked to Chair1, so it unlocks Chair1 ahead of the tier order.
            // The next chip unlocks Bed1, as in the decode test.
            backpack.GetInsideWorldObjects()[0].SetLinkedGroups(new List<Group> { GroupsHandler.GetGroupViaId("Chair1") });
            Build("ScreenUnlockables", InFront(game));
            game.RunFor(3f);
            // Each decode is done from a window opened again with Action.
            foreach (string unlocked in new[] { "Chair1", "Bed1" })
            {
                game.Tap("Action");
                Assert.True(game.Devices.Click("UiWindowBlueprints/Chips/Decode"));
                game.RunFor(1f);
                Assert.Contains(unlocked, UnlockedGroupsHandler.Instance.GetUnlockedGroups().Select(group => group.id));
            }
            game.Tap("Action");
            Assert.True(game.Devices.Click("UiWindowBlueprints/Chips/Decode"));
            game.RunFor(0.5f);
            Assert.Contains("HoverText: Nothing left to unlock", game.Devices.Screen());
            // Of the three chips, two were used and the third is kept.
            Assert.Single(backpack.GetInsideWorldObjects());
            Assert.Empty(game.Exceptions);
        }

        // At the blue sky, once the landing's event has been, the server launches the blue sky's event: its message
        // pops up, its weather comes, it unlocks the antenna and the crash site's event plays; the Messages screen lists
        // the messages, a click shows one's text and marks it read; launched events and messages are saved and loaded.
        [Fact]
        public void BlueSkyEventSendsAMessageThatTheMessagesScreenShowsAndMarksRead()
        {
            using GameSession game = Play("j15", 180000, "StoryLanding");
            Build("ScreenMessage", InFront(game));
            Build("Antenna1", PlanetSceneBuilder.SpawnPoint + new Vector3(0, 0, 8));
            // GameObject.Find does not find inactive objects, so the smoke, which is off until the
            // event, is reached through its active parent.
            GameObject smoke = GameObject.Find("CrashSite").transform.Find("Smoke").gameObject;
            // The story waits half an hour, which is 1800 s, so 1900 s leaves a margin. The two
            // messages are the welcome and the blue sky's.
            Assert.True(game.RunUntil(() => MessagesHandler.Instance.GetReceivedMessageCount() == 2, 1900f));
            Assert.True(UnlockedGroupsHandler.Instance.IsGloballyUnlocked(GroupsHandler.GetGroupViaId("Antenna1")));
            game.RunFor(1.5f);
            Assert.True(smoke.activeSelf);
            Assert.Contains("PopupText: New message received", game.Devices.Screen());
            AudioSource weather = Managers.GetManager<MeteoHandler>().meteoSound.meteoAudioSource;
            Assert.True(game.RunUntil(() => weather.isPlaying && weather.clip.name == "Sandstorm", 60f));

            game.Tap("Action");
            game.RunFor(0.1f);
            Transform titles = PlayerDevices.FindUi("UiWindowMessages/MessagesList/Titles").transform;
            Assert.Equal(2, titles.childCount);
            Assert.Contains("MessageText: Welcome to Prime", game.Devices.Screen());
            Assert.False(MessagesHandler.Instance.GetReceivedMessage(1).GetIsRead());
            // Title 1 is the blue sky's message, which is still unread.
            UnityEngine.StandIn.Pointer.Click(titles.GetChild(1).gameObject);
            Assert.Contains("MessageText: The sky has turned blue: well done. <br><br>An antenna will keep you in touch.\n", game.Devices.Screen());
            Assert.True(MessagesHandler.Instance.GetReceivedMessage(1).GetIsRead());
            CloseAndSave(game);

            using GameSession second = game.Restart("j15");
            Assert.True(MessagesHandler.Instance.GetReceivedMessage(1).GetIsRead());
            // Both events are saved, in the order they were launched.
            Assert.Equal(new[] { "StoryLanding", "StoryBlueSky" }, Managers.GetManager<StoryEventsHandler>().GetTriggeredStoryEvents().Select(storyEvent => storyEvent.id));
            Assert.Empty(second.Exceptions);
        }

        // The receptacle locks the iron put in after its time; filled, it closes its window and launches its story
        // event: its door swings open and its lamp, blinking until then, stays lit.
        [Fact]
        public void FilledReceptacleLocksClosesAndOpensTheDoor()
        {
            using GameSession game = GameSession.Start("receptacle");
            // The player stands 1.5 m beside the receptacle, turned towards it, so Action aims at
            // it.
            game.Player.SetPlayerPlacement(StoryPlacesBuilder.ReceptaclePosition + new Vector3(1.5f, 0, 0), Quaternion.Euler(0, -90, 0), true);
            Inventory backpack = game.Player.GetPlayerBackpack().GetInventory();
            InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId("Iron"), backpack);
            InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId("Iron"), backpack);
            // The light is found through its parent because it may be inactive when looked up.
            GameObject light = GameObject.Find("ReceptacleLamp").transform.Find("Light").gameObject;
            bool lit = light.activeSelf;
            game.RunFor(0.6f);
            // The lamp changes state within 0.6 s, so it is blinking.
            Assert.NotEqual(lit, light.activeSelf);
            game.Tap("Action");
            game.RunFor(0.5f);
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/Iron"));
            // After 9 s the iron put in is locked, so the click below must not bring it back.
            game.RunFor(9f);
            Assert.True(game.Devices.Click("Container/InventoryDisplayer(Clone)/Grid/Iron"));
            // Only the second iron is left in the backpack.
            Assert.Single(backpack.GetInsideWorldObjects());

            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/Iron"));
            game.RunFor(3f);
            Assert.DoesNotContain("window UiWindowContainer", game.Devices.Screen());
            // The door's yaw is 270 to within one decimal place.
            Assert.Equal(270f, GameObject.Find("ReceptacleDoor").transform.eulerAngles.y, 1);
            Assert.True(light.activeSelf);
            game.RunFor(0.6f);
            // The lamp is still lit after one blink's time, so it no longer blinks.
            Assert.True(light.activeSelf);
            Assert.Contains("StoryReceptacle", Managers.GetManager<StoryEventsHandler>().GetTriggeredStoryEvents().Select(storyEvent => storyEvent.id));
            Assert.Empty(game.Exceptions);
        }

        // A prologue shows its alert past its stage; without the landing's event the blue sky's does not come (nor the
        // landing's, past its stage); the note in the world opens the Reader and, read once, keeps its message, which
        // the Messages screen lists and shows among the world's.
        [Fact]
        public void NoBlueSkyEventWithoutTheLandingsAndTheNoteReadIsKeptAmongTheWorldsMessages()
        {
            // The flag is static, so it is set only for the start and reset at once, leaving later
            // tests out of the prologue.
            GameConfig.IsPrologue = true;
            using GameSession game = Play("prerequisites", 180000);
            GameConfig.IsPrologue = false;
            // This is past the half hour. Without the landing's event, no event is launched and
            // only the welcome message is received.
            game.RunFor(1900f);
            Assert.Contains("PrologueText", game.Devices.Screen());
            Assert.Empty(Managers.GetManager<StoryEventsHandler>().GetTriggeredStoryEvents());
            Assert.Equal(1, MessagesHandler.Instance.GetReceivedMessageCount());

            game.Devices.Move(-1, 0);
            // This walks until the player is within 0.05 of the note's z.
            Assert.True(game.RunUntil(() => game.Player.transform.position.z >= StoryPlacesBuilder.NotePosition.z - 0.05f, 10f));
            game.Devices.Move(0, 0);
            game.RunFor(0.5f);
            game.Tap("Action");
            Assert.Contains("ReaderFrom: A previous convict", game.Devices.Screen());
            game.Tap("Escape");
            // The screen is built 3 m back, where the player walks to next.
            Build("ScreenMessage", InFront(game) + new Vector3(0, 0, -3));
            Build("Antenna1", PlanetSceneBuilder.SpawnPoint + new Vector3(0, 0, -8));
            game.Devices.Move(1, 0);
            Assert.True(game.RunUntil(() => game.Player.transform.position.z <= StoryPlacesBuilder.NotePosition.z - 3f, 10f));
            game.Devices.Move(0, 0);
            game.RunFor(0.5f);
            game.Tap("Action");
            Assert.True(game.Devices.Click("UiWindowMessages/MessagesList/FromWorld"));
            // The world's tab lists only the note's message, which is kept after one reading.
            Assert.Equal(1, PlayerDevices.FindUi("UiWindowMessages/MessagesList/Titles").transform.childCount);
            Assert.Contains("MessageText: If you read this", game.Devices.Screen());
            Assert.True(MessagesHandler.Instance.GetReceivedMessage(1).GetIsRead());
            Assert.Empty(game.Exceptions);
        }

        // The achievements of the stage reached, a building built and a place walked into are asked of the platforms
        // (Steam is not running: not asked; GOG has no one signed in: refused, and the game goes on). The DNA sequence's
        // is left out: the wild herd's sequences ask it in every game, whatever the player does.
        [Fact]
        public void AchievementsOfTheBlueSkyAnExtractorAndAPlaceWalkedInto()
        {
            using GameSession game = Play("j16", 180000);
            // Asks already made, by earlier tests or at the start, are left out by counting from
            // here.
            int before = GalaxyInstance.Stats().AchievementsAsked.Count;
            Build("OreExtractor1", PlanetSceneBuilder.SpawnPoint + new Vector3(0, 0, 8));

            game.Devices.Move(0, 1);
            Assert.True(game.RunUntil(() => game.Player.transform.position.x > StoryPlacesBuilder.AchievementPlace.x, 30f), "player at " + game.Player.transform.position);
            game.Devices.Move(0, 0);
            // This gives the platforms time to be asked.
            game.RunFor(6f);
            // The asks are sorted so that the order in which they came does not matter.
            string[] asked = GalaxyInstance.Stats().AchievementsAsked.Skip(before).Where(id => id != "CRAFT_DNASEQUENCE").OrderBy(id => id).ToArray();
            Assert.Equal(new[] { "CRAFT_OREEXCTRACTOR", "LOCATION_DOOR", "REACH_BLUE_SKY" }, asked);
            Assert.Empty(game.Exceptions);
        }

        // The planet's tutorial lines tick as the player gets an oxygen tank, equips it and a container stands in
        // the world; a tick is heard once the tutorial has run a while.
        [Fact]
        public void TutorialTicksItsLinesAsThePlayerGetsAndEquipsATankAndBuilds()
        {
            using GameSession game = GameSession.Start("j17");
            game.RunFor(1f);
            // These are the four lines of a fresh game. The blue sky's is always last.
            Assert.Equal(new[] { "Craft: Oxygen tank", "Equip: Oxygen tank", "Craft: Container", "Reach a blue sky: 175.00 kTi" }, TutorialLines());

            InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId("OxygenTank1"), game.Player.GetPlayerBackpack().GetInventory());
            game.RunFor(5f);
            Assert.Equal(new[] { "Equip: Oxygen tank", "Craft: Container", "Reach a blue sky: 175.00 kTi" }, TutorialLines());
            AudioSource uiAudio = GameObject.Find("UiAudio").GetComponent<AudioSource>();
            // No tick is heard this early.
            Assert.False(uiAudio.isPlaying);

            game.Tap("OpenInventory");
            game.RunFor(0.1f);
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/OxygenTank1"));
            game.RunFor(0.6f);
            Assert.Equal(new[] { "Craft: Container", "Reach a blue sky: 175.00 kTi" }, TutorialLines());
            // By now the tutorial has run long enough for the tick to be heard.
            Assert.True(uiAudio.isPlaying);
            Assert.Empty(game.Exceptions);
        }

        // A building in the world ticks its line at once (no sound so early); a blue sky ends the tutorial.
        [Fact]
        public void TutorialTicksABuildingAtOnceAndEndsWithTheBlueSky()
        {
            using GameSession game = Play("tutorial", 174950);
            // 174950 is 50 short of the blue sky's 175000.
            Build("Container1", PlanetSceneBuilder.SpawnPoint + new Vector3(0, 0, 8));
            game.RunFor(1f);
            Assert.Equal(new[] { "Craft: Oxygen tank", "Equip: Oxygen tank", "Reach a blue sky: 175.00 kTi" }, TutorialLines());
            Assert.False(GameObject.Find("UiAudio").GetComponent<AudioSource>().isPlaying);

            Build("EnergyGenerator1", PlanetSceneBuilder.SpawnPoint + new Vector3(-6, 0, 8));
            Build("Heater1", PlanetSceneBuilder.SpawnPoint + new Vector3(-9, 0, 8));
            // The handler is gone once the blue sky is reached, and then Managers gives null.
            Assert.True(game.RunUntil(() => Managers.GetManager<TutorialHandler>() == null, 600f));
            // Only active lines are found, so none are left.
            Assert.Empty(TutorialLines());
            Assert.Empty(game.Exceptions);
        }

        // A save file as JSONExport writes it, of a world at that heat (the terraformation), with those story events
        // launched and groups unlocked: a new game's otherwise (the escape pod, no player yet), whose gauges do not drain
        // (its story waits for half an hour).
        private static string SaveFile(float heat, string storyEvents = "", string unlockedGroups = "")
        {
            // Comma-separated ids become "|"-joined records, and an empty string gives none. For
            // example, "StoryLanding" becomes {"stringId":"StoryLanding"}.
            string events = string.Join("|", storyEvents.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(id => "{\"stringId\":\"" + id + "\"}"));
            // The player section is empty, so a player joins as new. A gauge drain of 0.0 keeps
            // the player alive through runs of 1900 s.
            return "{\"unitHeatLevel\":" + heat + ",\"unlockedGroups\":\"" + unlockedGroups + "\"}@@{\"id\":209345717,\"gId\":\"EscapePod\",\"pos\":\"500,20,500\",\"rot\":\"0,0.7071068,0,0.7071068\"}@{\"id\":1,\"woIds\":\"\",\"size\":12}|{\"id\":2,\"woIds\":\"\",\"size\":4}@{}@@"
                + events + "@{\"planetId\":\"Prime\",\"modifierTerraformationPace\":1.0,\"modifierPowerConsumption\":1.0,\"modifierGaugeDrain\":0.0,"
                + "\"modifierMeteoOccurence\":1.0,\"modifierMultiplayerTerraformationFactor\":1.0,\"mode\":\"Standard\",\"dyingConsequencesLabel\":\"DropSomeItems\","
                + "\"startLocationLabel\":\"Standard\",\"hasPlayedIntro\":true}@@";
        }

        private static GameSession Play(string saveName, float heat, string storyEvents = "", string unlockedGroups = "")
        {
            GameSession game = GameSession.StartWithSaveFile(saveName, SaveFile(heat, storyEvents, unlockedGroups));
            // If the player never joins, the message lists the exceptions.
            Assert.True(game.Boot.RunUntilPlayerJoined(60f), string.Join("\n", game.Exceptions));
            return game;
        }

        // The open window closed, then the pause menu's save.
        private static void CloseAndSave(GameSession game)
        {
            // The first Escape closes the open window and the second opens the pause menu.
            game.Tap("Escape");
            game.RunFor(0.5f);
            game.Tap("Escape");
            Assert.True(game.Devices.Click("UiWindowPause/Save"));
            Assert.Empty(game.Exceptions);
        }

        // Items in the backpack (as picked up), in this order.
        private static Inventory Give(GameSession game, params string[] groupIds)
        {
            Inventory backpack = game.Player.GetPlayerBackpack().GetInventory();
            foreach (string id in groupIds)
            {
                InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId(id), backpack);
            }
            return backpack;
        }

        // Where the player, as he stands after joining, aims at a building.
        private static Vector3 InFront(GameSession game)
        {
            // The point 2 m ahead of the player, where Action aims.
            return game.Player.transform.position + game.Player.transform.forward * 2;
        }

        // The unlockables graph's groups, in order, and whether each shows as locked.
        private static IEnumerable<(string, bool)> Graph()
        {
            Transform list = PlayerDevices.FindUi("UnlockablesTerraformation/List").transform;
            // The sprite's name stands for the group in the graph.
            return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).GetComponent<GroupDisplayer>())
                .Select(displayer => (displayer.image.sprite.name, displayer.ifLocked.activeSelf));
        }

        // A building standing in the world (as built by a player).
        private static void Build(string groupId, Vector3 position)
        {
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId(groupId), position, Quaternion.identity);
        }

        private static IEnumerable<string> TutorialLines()
        {
            // Only active lines are found, so a line that has been ticked off is no longer listed.
            return UnityEngine.Object.FindObjectsByType<InformationDisplayer>(FindObjectsSortMode.None).Select(line => line.textPlaceHolder.text);
        }
    }
}
