using System.IO;
using SpaceCraft.Host;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace SpaceCraft.Tests
{
    // Issue 14: the main menu, the options and language, the new-game settings, the pause menu, feedback and newsletter.
    public class MenusTests
    {
        // J33: options changed in the main menu's page and in the game's window write their keys, reach the player,
        // re-translate the texts, and are there again at the next start.
        [Fact]
        public void OptionsAreKeptAppliedToThePlayerAndTranslateTheMenus()
        {
            using GameSession menu = GameSession.OpenMenu();
            Assert.True(menu.Devices.Click("BaseContainer/Options"));
            PlayerDevices.FindUi("OptionsMenu/MouseSensitivity").GetComponent<Slider>().value = 1f;
            Assert.True(menu.Devices.Click("OptionsMenu/AutoRun"));
            Assert.True(menu.Devices.Click("OptionsMenu/Language"));
            Assert.True(menu.Devices.Click("Item3"));
            Engine.Step();
            Assert.Equal("Retour", PlayerDevices.FindUi("OptionsMenu/Back/Label").GetComponent<TMP_Text>().text);
            Assert.True(menu.Devices.Click("OptionsMenu/Back"));
            Assert.Equal("Jouer", PlayerDevices.FindUi("BaseContainer/Play/Label").GetComponent<TMP_Text>().text);
            string prefs = File.ReadAllText(Path.Combine(menu.DataPath, "PlayerPrefs.json"));
            Assert.Contains("GameOptions.Controls.AutoRun", prefs);

            menu.PlayFromMenu("options");
            Assert.Equal(0.1f, menu.Player.GetPlayerLookable().GetMouseSensitivity(), 4);
            Assert.True((bool)Serialized.Get(menu.Player.GetPlayerMovable(), "autoRun"));
            menu.Tap("Escape");
            menu.RunFor(0.5f);
            Assert.True(menu.Devices.Click("UiWindowPause/Options"));
            menu.RunFor(0.5f);
            PlayerDevices.FindUi("UiWindowOptions/Fov").GetComponent<Slider>().value = 1f;
            Assert.True(menu.Devices.Click("UiWindowOptions/Apply"));
            Assert.Equal(100f, menu.Player.GetComponentInChildren<Camera>().fieldOfView);
            Assert.Equal("Sauvegarder", PlayerDevices.FindUi("UiWindowPause/Save/Label").GetComponent<TMP_Text>().text);
            Assert.Empty(menu.Exceptions);

            using GameSession next = menu.Restart("options");
            Assert.Equal(100f, next.Player.GetComponentInChildren<Camera>().fieldOfView);
            Assert.Equal(0.1f, next.Player.GetPlayerLookable().GetMouseSensitivity(), 4);
            Assert.Empty(next.Exceptions);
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
    }
}
