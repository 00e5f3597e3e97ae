using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using SpaceCraft.WebServices;
using SpaceCraft.Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace SpaceCraft.Tests
{
    // The main menu, the options and language, the new-game settings, the pause menu, feedback and newsletter.
    public class MenusTests
    {
        // Options changed in the main menu's page and in the game's window write their keys, reach the player,
        // re-translate the texts, and are there again at the next start.
        [Fact]
        public void OptionsAreKeptAppliedToThePlayerAndTranslateTheMenus()
        {
            using GameSession menu = GameSession.OpenMenu();
            // The slider is set directly, so only its value takes effect; the check at play time
            // expects the value 1 to give a mouse sensitivity of 0.1.
            Assert.True(menu.Devices.Click("BaseContainer/Options"));
            PlayerDevices.FindUi("OptionsMenu/MouseSensitivity").GetComponent<Slider>().value = 1f;
            Assert.True(menu.Devices.Click("OptionsMenu/AutoRun"));
            Assert.True(menu.Devices.Click("OptionsMenu/Language"));
            Assert.True(menu.Devices.Click("Item3"));
            // Only one step runs before the label is read, so the language change has to
            // re-translate the open page within that frame.
            Engine.Step();
            Assert.Equal("Retour", PlayerDevices.FindUi("OptionsMenu/Back/Label").GetComponent<TMP_Text>().text);
            // Back must re-translate the main page as well, since it was built before the language
            // changed.
            Assert.True(menu.Devices.Click("OptionsMenu/Back"));
            Assert.Equal("Jouer", PlayerDevices.FindUi("BaseContainer/Play/Label").GetComponent<TMP_Text>().text);
            // The file is read just after Back, so the options must already be written to disk at
            // that point rather than on quit.
            string prefs = File.ReadAllText(Path.Combine(menu.DataPath, "PlayerPrefs.prefs"));
            Assert.Contains("GameOptions.Controls.AutoRun", prefs);

            menu.PlayFromMenu("options");
            // Compared to 4 decimals, since the slider maps to a float.
            Assert.Equal(0.1f, menu.Player.GetPlayerLookable().GetMouseSensitivity(), 4);
            Assert.True((bool)Serialized.Get(menu.Player.GetPlayerMovable(), "autoRun"));
            menu.Tap("Escape");
            menu.RunFor(0.5f);
            Assert.True(menu.Devices.Click("UiWindowPause/Options"));
            menu.RunFor(0.5f);
            // Per the check below, the value 1 gives a field of view of 100; the default is 60.
            PlayerDevices.FindUi("UiWindowOptions/Fov").GetComponent<Slider>().value = 1f;
            Assert.True(menu.Devices.Click("UiWindowOptions/Apply"));
            Assert.Equal(100f, menu.Player.GetComponentInChildren<Camera>().fieldOfView);
            // The pause window of the game scene is also in French, so the language chosen in the
            // menu carries over to the game.
            Assert.Equal("Sauvegarder", PlayerDevices.FindUi("UiWindowPause/Save/Label").GetComponent<TMP_Text>().text);
            Assert.Empty(menu.Exceptions);

            using GameSession next = menu.Restart("options");
            Assert.Equal(100f, next.Player.GetComponentInChildren<Camera>().fieldOfView);
            Assert.Equal(0.1f, next.Player.GetPlayerLookable().GetMouseSensitivity(), 4);
            Assert.Empty(next.Exceptions);
        }

        // The new-game screen's settings come from the presets; choosing Creative, then another start location,
        // makes the settings Custom; validating writes them in the new save and the game plays by them.
        [Fact]
        public void NewGameSettingsEditedToCustomArePlayedAndSaved()
        {
            using GameSession game = GameSession.OpenMenu();
            Assert.True(game.Devices.Click("Play"));
            Assert.True(game.Devices.Click("NewGame"));
            // Item4 of the first dropdown is Creative, which turns free craft on.
            Assert.True(game.Devices.Click("UiDropDownAndHover(Clone)/Dropdown"));
            Assert.True(game.Devices.Click("Item4"));
            game.RunFor(0.1f);
            UiButtonBool freeCraft = PlayerDevices.FindUi("GridRight/UiButtonBool(Clone)").GetComponent<UiButtonBool>();
            Assert.True(freeCraft.GetStatus());
            // There is no warning yet, because the settings still match a preset.
            Assert.Null(PlayerDevices.FindUi("Warning"));
            Transform grid = PlayerDevices.FindUi("GridLeft").transform;
            // This is the second row of the left grid. Picking Item1 there moves the settings off
            // the preset, and the Warning shows that.
            Pointer.Click(grid.GetChild(1).Find("Dropdown").gameObject);
            Assert.True(game.Devices.Click("Item1"));
            Assert.NotNull(PlayerDevices.FindUi("Warning"));
            // The first row moves to index 5 on its own once a setting differs.
            Assert.Equal(5, grid.GetChild(0).GetComponent<UiDropDownAndHover>().GetIndexOfSelectedItem());
            Assert.True(game.Devices.Click("Validate"));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.RunFor(1f);

            JsonableGameState settings = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings();
            // A drain of 0 comes from the Creative values, which Custom kept.
            Assert.Equal(0f, settings.GetModifierGaugeDrain());
            Assert.EndsWith("- Creative Mode", PlayerDevices.FindUi("BottomRight").GetComponent<TMP_Text>().text);
            string save = File.ReadAllText(game.SaveFilePath("Survival-1"));
            Assert.Contains("\"mode\":\"Custom\"", save);
            Assert.Contains("\"gameStartLocation\":\"Easy\"", save);
            // The chosen start location moves the spawn 40 m along x from the scene's spawn point.
            Assert.True(Vector3.Distance(PlanetSceneBuilder.SpawnPoint + new Vector3(40, 0, 0), game.Player.transform.position) < 1f, "player at " + game.Player.transform.position);
            Assert.Empty(game.Exceptions);
        }

        // In a game with random ores (a new-game setting) the yard's iron rock is the ore the world seed chose in its
        // place: the player mines that ore.
        [Fact]
        public void RandomOresPutAnotherOreInPlaceOfTheYardRock()
        {
            // The player starts 1.5 m to the -x side of the rock, so looking down 400 aims at it.
            string save = PlayerSave.Text(PlanetPropsBuilder.RockPosition - new Vector3(1.5f, 0, 0), 100, 100, 100, new string[0], new string[0]);
            using GameSession game = GameSession.StartWithSaveFile("randomores", save.Replace("\"randomizeMineables\":false", "\"randomizeMineables\":true"));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.RunFor(1.5f);
            game.Devices.Look(0, -400);
            game.RunFor(1f);
            // Iridium is what this save's world seed picks. A different seed or ore list changes
            // the expected name.
            Assert.Contains("ItemName: Iridium", game.Devices.Screen());
            game.Tap("Action");
            game.RunFor(2f);
            // The save's inventories are empty, so the mined ore is at index 0.
            Assert.Equal("Iridium", game.Player.GetPlayerBackpack().GetInventory().GetInsideWorldObjects()[0].GetGroup().GetId());
            Assert.Empty(game.Exceptions);
        }

        // A new game with the autocrafter's unlock toggle on starts with the autocrafter unlocked, and the planet's
        // loaded callback runs through (no exception, the player free).
        [Fact]
        public void NewGameWithAnUnlockToggleStartsWithItsGroupUnlocked()
        {
            using GameSession game = GameSession.OpenMenu();
            Assert.True(game.Devices.Click("Play"));
            Assert.True(game.Devices.Click("NewGame"));
            // Judging by the checks below, this toggle unlocks AutoCrafter1 only; Teleporter1 has
            // to stay locked.
            Assert.True(game.Devices.Click("UiButtonBool(Clone)#3/Button"));
            Assert.True(game.Devices.Click("Validate"));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.RunFor(1f);

            Assert.Contains(GroupsHandler.GetGroupViaId("AutoCrafter1"), UnlockedGroupsHandler.Instance.GetUnlockedGroups());
            Assert.DoesNotContain(GroupsHandler.GetGroupViaId("Teleporter1"), UnlockedGroupsHandler.Instance.GetUnlockedGroups());
            Assert.Contains("\"unlockedAutocrafter\":true", File.ReadAllText(game.SaveFilePath("Survival-1")));
            Assert.Empty(game.Exceptions);
        }

        // The DLC planet is not owned (Steam not running, GOG not signed in): the menu shows it as a DLC, and its save
        // does not play: the session goes back to the menu.
        [Fact]
        public void SaveOnAPlanetWhoseDlcIsNotOwnedGoesBackToTheMenu()
        {
            // A minimal save with two empty inventories and settings that name the DLC planet.
            string save = "{}@@@{\"id\":1,\"woIds\":\"\",\"size\":12}|{\"id\":2,\"woIds\":\"\",\"size\":4}@{}@@@{\"planetId\":\"" + GameAssets.DlcPlanetId + "\",\"mode\":\"Standard\",\"gameStartLocation\":\"Standard\"}@@@";
            using GameSession game = GameSession.StartWithSaveFile("dlc", save);
            // No RunUntilPlayerJoined call, because no player ever joins; the session returns to
            // the Intro scene instead.
            game.RunFor(3f);
            Assert.Equal("Intro", SceneManager.GetActiveScene().name);
            Assert.NotNull(PlayerDevices.FindUi("DlcPlanet"));
            Assert.Empty(game.Exceptions);
        }

        // The main menu's pages and links, the newsletter, the landing video of a new save (skipped), the feedback
        // form sent from the pause menu, then save and quit to the menu; the next session on the save has no video.
        [Fact]
        public void MenuPagesNewsletterIntroVideoFeedbackAndPauseQuit()
        {
            // A new folder per test, so sessions never read another test's subscriptions or
            // feedback.
            string data = NewDataFolder();
            using WebServicesServer services = WebServicesServer.Start(FreePort(out string webHost), data);
            using GameSession game = GameSession.OpenMenu();
            // Set after the session opens, so the menu's requests go to the local server.
            Engine.WebHost = webHost;
            List<string> log = new List<string>();
            // Links are not opened. OpenURL only shows up in the log, and that is how the Youtube
            // link is checked.
            Engine.LogMessage += (type, message) => log.Add(message);
            Assert.True(game.Devices.Click("Play"));
            Assert.Null(PlayerDevices.FindUi("BaseContainer"));
            Assert.True(game.Devices.Click("SaveFilesContainer/Back"));
            Assert.True(game.Devices.Click("MultiplayerButton"));
            Assert.True(game.Devices.Click("MultiplayerMenu/Back"));
            Assert.True(game.Devices.Click("Youtube"));
            Assert.Contains(log, line => line.Contains("OpenURL(\"https://www.youtube.com/"));
            Assert.True(game.Devices.Type("NewsletterMail", "player@example.org"));
            Assert.True(game.Devices.Click("Submit"));
            Assert.Contains("\"mail\":\"player@example.org\"", File.ReadAllText(Path.Combine(data, WebServicesServer.SubscriptionsFile)));
            Assert.NotNull(PlayerDevices.FindUi("NewsletterThanks"));

            Assert.True(game.Devices.Click("Play"));
            Assert.True(game.Devices.Click("NewGame"));
            Assert.True(game.Devices.Click("Validate"));
            // The landing video pauses time, so the video is waited for in real time, not game
            // time.
            Assert.True(game.RunUntil(() => Time.timeScale == 0f && PlayerDevices.FindUi("VideoTexture") != null, 30f));
            game.Tap("SkipIntro");
            Assert.True(game.Boot.RunUntilPlayerJoined(10f));
            game.Tap("Escape");
            game.RunFor(0.5f);
            Assert.True(game.Devices.Click("UiWindowPause/Feedback"));
            game.RunFor(0.5f);
            Assert.True(game.Devices.Type("FeedbackTitle", "Lost my rover"));
            Assert.True(game.Devices.Type("FeedbackText", "In a crater"));
            Assert.True(game.Devices.Click("Send"));
            game.RunFor(0.5f);
            // The title, the text, then the version and the player count, joined by newlines
            // (escaped in the stored JSON).
            Assert.Contains("Lost my rover\\nIn a crater\\nv1.0 - players: 1", File.ReadAllText(Path.Combine(data, WebServicesServer.FeedbackFile)));
            // Save comes before Quit, so that hasPlayedIntro reaches the file read below.
            Assert.True(game.Devices.Click("UiWindowPause/Save"));
            Assert.True(game.Devices.Click("UiWindowPause/Quit"));
            game.RunFor(1f);
            Assert.Equal("Intro", SceneManager.GetActiveScene().name);
            Assert.Contains("\"hasPlayedIntro\":true", File.ReadAllText(game.SaveFilePath("Survival-1")));
            Assert.Empty(game.Exceptions);

            using GameSession next = game.Restart("Survival-1");
            Assert.Null(PlayerDevices.FindUi("VideoTexture"));
            Directory.Delete(data, true);
        }

        // A subscription with no mail is refused by the service, and with the service stopped the request fails: the
        // menu goes on either way.
        [Fact]
        public void RefusedAndUnansweredNewsletterRequestsLetTheMenuGoOn()
        {
            string data = NewDataFolder();
            // No using here, because the server is disposed halfway through to make the request go
            // unanswered.
            WebServicesServer services = WebServicesServer.Start(FreePort(out string webHost), data);
            List<string> log = new List<string>();
            using (GameSession menu = GameSession.OpenMenu())
            {
                Engine.WebHost = webHost;
                Engine.LogMessage += (type, message) => log.Add(message);
                // No mail has been typed, so the service answers 400 and writes no subscriptions
                // file.
                Assert.True(menu.Devices.Click("Submit"));
                Assert.Contains(log, line => line.EndsWith("HTTP/1.1 400 Bad Request"));
                Assert.False(File.Exists(Path.Combine(data, WebServicesServer.SubscriptionsFile)));
                Assert.Empty(menu.Exceptions);
            }
            // With the server stopped nothing listens on the port, so the connection is refused.
            services.Dispose();
            using GameSession again = GameSession.OpenMenu();
            Engine.WebHost = webHost;
            Engine.LogMessage += (type, message) => log.Add(message);
            Assert.True(again.Devices.Type("NewsletterMail", "player@example.org"));
            Assert.True(again.Devices.Click("Submit"));
            Assert.Contains(log, line => line.Contains("Cannot connect to destination host"));
            // The thanks page shows even though the request failed.
            Assert.NotNull(PlayerDevices.FindUi("NewsletterThanks"));
            Assert.Empty(again.Exceptions);
            Directory.Delete(data, true);
        }

        // Without PlayerPrefs the player starts with the options' defaults.
        [Fact]
        public void WithoutKeptOptionsThePlayerHasTheDefaults()
        {
            using GameSession game = GameSession.Start("defaults");
            PlayerLookable look = game.Player.GetPlayerLookable();
            Assert.Equal(0.02f, look.GetMouseSensitivity());
            Assert.Equal(7.5f, look.GetGamepadSensitivity());
            Assert.False(look.GetInvertMouseAxisX() || look.GetInvertMouseAxisY());
            Assert.Equal(60f, game.Player.GetComponentInChildren<Camera>().fieldOfView);
            Assert.False((bool)Serialized.Get(game.Player.GetPlayerMovable(), "autoRun"));
            Assert.Empty(game.Exceptions);
        }

        private static string NewDataFolder()
        {
            // "N" formats the GUID as 32 hex digits with no dashes.
            return Path.Combine(Path.GetTempPath(), "SpaceCraftTests", Guid.NewGuid().ToString("N"));
        }

        // A port of this machine that nothing listens on, and the web host setting that sends requests there.
        private static int FreePort(out string webHost)
        {
            // Port 0 makes the system pick an unused port. The listener is stopped at once so the
            // web services server can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            webHost = "127.0.0.1:" + port;
            return port;
        }
    }
}
