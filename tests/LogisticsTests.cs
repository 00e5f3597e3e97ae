using System.Linq;
using SpaceCraft.Host;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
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
            game.Devices.Look(-280, 0);
            game.RunFor(0.5f);
            game.Tap("Action");
            game.RunFor(0.5f);
            UiGroupLine line = Object.FindFirstObjectByType<UiWindowRockets>().GetComponentsInChildren<UiGroupLine>().Single();
            Assert.Equal("1", line.quantityText.text);
            Assert.EndsWith("+100%", line.labelText.text);
            Assert.Empty(game.Exceptions);
        }

        // J28: the Departure Platform window offers the Wardens ending when the platform holds the warden key; starting
        // it seats the player in the rising rocket, shows the logos on the black screen and returns to "Intro".
        [Fact]
        public void WardensEndingRunsToTheIntro()
        {
            using GameSession game = StartBeside("DeparturePlatform", out WorldObject platform);
            Add("WardenKey", platform);
            Assert.Equal("Wardens", Endings(game));

            game.Tap("Action");
            game.RunFor(0.5f);
            UiWindowDeparturePlatform window = Object.FindFirstObjectByType<UiWindowDeparturePlatform>();
            Assert.True(game.Devices.Click("EndingWardens"));
            game.RunFor(20f);
            Assert.False(window.gameObject.activeSelf);
            Assert.True(game.Player.transform.position.y > 40f, "player at " + game.Player.transform.position);
            game.RunFor(15f);
            Assert.True(BlackScreen.Instance.transform.Find("LogoStudio").gameObject.activeSelf);
            game.RunFor(5f);
            Assert.Equal("Intro", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(game.Exceptions);
        }

        // The endings on Prime: Wardens asks for the warden key in the platform, Sentinel for the warden device's
        // explosion, Riley for the explosion, the golden effigy in the platform and 1000 tokens.
        [Fact]
        public void DepartureWindowOffersTheEndingsTheirConditionsAllow()
        {
            using GameSession game = StartBeside("DeparturePlatform", out WorldObject platform);
            Assert.Equal("", Endings(game));
            Add("GoldenEffigy", platform);
            TokensHandler.Instance.SetTotalTokens(1000);
            Assert.Equal("", Endings(game));

            StoryEventsHandler storyEvents = Managers.GetManager<StoryEventsHandler>();
            storyEvents.LaunchSpecificStoryEventEvent(storyEvents.GetStoryEventDataViaId("WardenDeviceExplosion"));
            Assert.Equal("Sentinel Riley", Endings(game));
            TokensHandler.Instance.SetTotalTokens(999);
            Add("WardenKey", platform);
            Assert.Equal("Sentinel Wardens", Endings(game));
            Assert.Empty(game.Exceptions);
        }

        // The endings the Departure Platform window shows, opened at the platform's screen.
        private static string Endings(GameSession game)
        {
            game.Tap("Action");
            game.RunFor(0.5f);
            UiWindowDeparturePlatform window = Object.FindFirstObjectByType<UiWindowDeparturePlatform>();
            string shown = string.Join(" ", window.GetComponentsInChildren<Button>().Select(button => button.GetComponentInChildren<TMP_Text>().text));
            game.Tap("Escape");
            game.RunFor(0.5f);
            return shown;
        }

        // A new game with the machine placed where its middle part (a screen) is straight ahead of the player.
        private static GameSession StartBeside(string groupId, out WorldObject machine)
        {
            GameSession game = GameSession.Start(groupId);
            machine = Place(groupId, new Vector3(504, 20, 499.4f));
            game.RunFor(5f);
            return game;
        }

        private static void Add(string groupId, WorldObject container, int count = 1)
        {
            Inventory inventory = InventoriesHandler.Instance.GetInventoryById(container.GetLinkedInventoryId());
            for (int i = 0; i < count; i++)
            {
                InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId(groupId), inventory);
            }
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
