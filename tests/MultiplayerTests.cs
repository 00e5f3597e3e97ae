using System.IO;
using System.Linq;
using SpaceCraft.Host;
using TMPro;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    // Other machines' players joining and leaving the host, and the chat.
    public class MultiplayerTests
    {
        // A second player joins with the game's version and the session id: it gets a player object where it was saved,
        // is listed with a map marker, and does not see the host's player while far; leaving keeps its state for the save.
        [Fact]
        public void ASecondPlayerJoinsIsListedAndCulledAndLeavingKeepsItsState()
        {
            using GameSession game = GameSession.StartWithSaveFile("multi", PlayerSave.Text(PlanetSceneBuilder.SpawnPoint, 100, 100, 100, new string[0], new string[0])
                .Replace("\"host\":true}", "\"host\":true}|{\"name\":\"Bob\",\"inventoryId\":3,\"equipmentId\":4,\"playerPosition\":\"700,20,500\",\"playerRotation\":\"0,0,0,1\",\"playerGaugeOxygen\":100,\"playerGaugeThirst\":100,\"playerGaugeHealth\":100}")
                .Replace("\"size\":4}", "\"size\":4}|{\"id\":3,\"woIds\":\"\",\"size\":12}|{\"id\":4,\"woIds\":\"\",\"size\":4}"));
            // The host's player must be in before Bob joins, so that the count of 2 below is the
            // host plus Bob.
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            // Join gives null when the client is let in, and the refusal text otherwise.
            Assert.Null(RemoteClients.Join("Bob"));
            // Joining and spawning take frames, so the session runs before anything is checked.
            game.RunFor(0.5f);
            PlayerMainController bob = Bob();
            // Bob is matched by name to the saved entry added above, so he appears at its
            // "700,20,500" and not at the spawn point.
            Assert.Equal(new Vector3(700, 20, 500), bob.transform.position);
            Assert.NotNull(bob.GetPlayerBackpack().GetInventory());
            Assert.Equal(2, PlayersDataManager.Instance.GetPlayerDataCount());
            // The list's labels may be inactive, so inactive children are searched too.
            Assert.Contains(PlayersDataManager.Instance.GetComponentsInChildren<TMP_Text>(true), text => text.text == "Bob");
            // Bob is placed far from the host's player, so the host's object is hidden from his
            // client. The message gives his position if this fails.
            Assert.False(game.Player.NetworkObject.IsNetworkVisibleTo(bob.OwnerClientId), "Bob at " + bob.transform.position);

            // Leave gives true only for a client that was connected.
            Assert.True(RemoteClients.Leave("Bob"));
            game.RunFor(0.5f);
            Assert.Equal(1, PlayersDataManager.Instance.GetPlayerDataCount());
            game.Tap("Escape");
            game.RunFor(0.5f);
            Assert.True(game.Devices.Click("UiWindowPause/Save"));
            // The save still holds Bob's entry with inventories 3 and 4 and his position, so
            // leaving did not drop his data.
            Assert.Contains("\"name\":\"Bob\",\"inventoryId\":3,\"equipmentId\":4,\"playerPosition\":\"700,20,500\"", File.ReadAllText(game.SaveFilePath("multi")));
            Assert.Empty(game.Exceptions);
        }

        // The chat input opens the chat; typed messages, the commands' answers and the join and leave messages show in it.
        [Fact]
        public void ChatShowsMessagesCommandsAndJoinAndLeave()
        {
            using GameSession game = GameSession.Start("chat");
            Assert.Null(RemoteClients.Join("Bob"));
            game.RunFor(0.5f);
            Assert.Contains("Bob joined the game", ChatLines());
            game.Tap("OpenChatWindow");
            game.RunFor(0.5f);
            Assert.True(game.Devices.Type("ChatInput", "hello"));
            // A typed message shows the sender's name in bold.
            Assert.Contains("<b>" + game.Player.playerName + "</b>: hello", ChatLines());
            Assert.True(game.Devices.Type("ChatInput", "/list"));
            // The list numbers players from 0, with the host first.
            Assert.Contains("0 - " + game.Player.playerName + "\n1 - Bob", ChatLines());
            // A kick for a name nobody has must leave Bob connected.
            Assert.True(game.Devices.Type("ChatInput", "/kick Nobody"));
            Assert.NotNull(Bob());
            Assert.True(game.Devices.Type("ChatInput", "/kick Bob"));
            game.RunFor(0.5f);
            Assert.Contains("Bob left the game", ChatLines());
            // Bob is gone from the players once the kick has run.
            Assert.Null(Bob());
            Assert.Empty(game.Exceptions);
        }

        // A client of another version is refused; a player who comes back gets its own backpack again, found by its name.
        [Fact]
        public void WrongVersionIsRefusedAndAReturningPlayerIsRestoredByName()
        {
            using GameSession first = GameSession.Start("restore");
            // A refused client is not kept, so the same name can join right after with the right
            // version.
            Assert.Equal("refused: The game versions differ", RemoteClients.Join("Bob", "0.9"));
            Assert.Null(RemoteClients.Join("Bob"));
            first.RunFor(0.5f);
            Inventory backpack = Bob().GetPlayerBackpack().GetInventory();
            InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId("Iron"), backpack, null);
            Assert.True(RemoteClients.Leave("Bob"));
            first.RunFor(0.5f);
            // The world is saved directly, so the restart loads Bob's data as it was when he left.
            Managers.GetManager<SavedDataHandler>().SaveWorldData();

            using GameSession second = first.Restart("restore");
            Assert.Null(RemoteClients.Join("Bob"));
            second.RunFor(0.5f);
            Inventory restored = Bob().GetPlayerBackpack().GetInventory();
            // The same inventory id shows that the backpack was found again by Bob's name and not
            // made new.
            Assert.Equal(backpack.GetId(), restored.GetId());
            Assert.Equal(new[] { "Iron" }, restored.GetInsideWorldObjects().Select(wo => wo.GetGroup().GetId()));
            Assert.Empty(second.Exceptions);
        }

        // With the map chip on, the map input opens the map with the other players' markers (a leaving player's goes);
        // a first-tier map rocket in space gives the camera view and lets the zoom go one step out, no further.
        [Fact]
        public void MapShowsThePlayersMarkersAndZoomsAsFarAsItsRocketsAllow()
        {
            using GameSession game = GameSession.StartWithSaveFile("map", PlayerSave.Text(PlanetSceneBuilder.SpawnPoint, 100, 100, 100, new string[0], new[] { "MapChip" }));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("RocketMap1"), new Vector3(0, -100, 0), Quaternion.identity);
            Assert.Null(RemoteClients.Join("Bob"));
            game.RunFor(0.5f);
            game.Tap("ShowMap");
            game.RunFor(0.5f);
            UiWindowMap map = Object.FindFirstObjectByType<UiWindowMap>();
            Assert.True(map.cameraView.activeSelf);
            // The map opens at 300.
            Assert.Equal(300f, map.cameraMap.orthographicSize);
            game.Tap("MapZoom");
            game.Tap("MapZoom");
            // Two taps give 512.5, the same as one step out: the second tap checks that the zoom
            // stops there.
            Assert.Equal(512.5f, map.cameraMap.orthographicSize);
            // Only active labels are searched here, so a marker that was switched off counts as
            // gone.
            Assert.Contains(PlayersDataManager.Instance.GetComponentsInChildren<TMP_Text>(), text => text.text == "Bob");
            Assert.True(RemoteClients.Leave("Bob"));
            game.RunFor(0.5f);
            Assert.DoesNotContain(PlayersDataManager.Instance.GetComponentsInChildren<TMP_Text>(), text => text.text == "Bob");
            Assert.Empty(game.Exceptions);
        }

        // The multiplayer page's address joined, no server answers: the menu comes back with the reason.
        [Fact]
        public void JoinByAddressWithNoServerBringsTheMenuBackWithTheReason()
        {
            using GameSession menu = GameSession.OpenMenu();
            Assert.True(menu.Devices.Click("MultiplayerButton"));
            // Nothing listens at this address, so the join must fail.
            Assert.True(menu.Devices.Type("JoinAddress", "127.0.0.1:7777"));
            Assert.True(menu.Devices.Click("Join"));
            // This waits up to 10 s for the error to reach the menu.
            Assert.True(menu.RunUntil(() => menu.Devices.Screen().Contains("ConnectionError: "), 10f));
            Assert.Contains("ConnectionError: Network error: Failed to connect to server.", menu.Devices.Screen());
            Assert.Empty(menu.Exceptions);
        }

        private static PlayerMainController Bob()
        {
            // Find gives null when no player is named Bob; the chat test relies on that after the
            // kick.
            return Managers.GetManager<PlayersManager>().playersControllers.Find(player => player.playerName == "Bob");
        }

        private static string[] ChatLines()
        {
            // Italic tags are stripped, so a line matches its plain text whether or not it is
            // shown in italics.
            return PlayerDevices.FindUi("ChatMessages/Messages").GetComponentsInChildren<TMP_Text>(true)
                .Select(text => text.text.Replace("<i>", "").Replace("</i>", "")).ToArray();
        }
    }
}
