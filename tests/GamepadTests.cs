using System.Linq;
using SpaceCraft.Host;
using UnityEngine.EventSystems;
using Xunit;

namespace SpaceCraft.Tests
{
    // With a pad plugged in and used, GamepadConfig switches to controller mode, selects the main menu page's or the
    // open window's first button and shows the back hint; the main menu is played into a save by the pad alone; the
    // pad's back action closes the window; unplugging the pad pauses the game and a key press goes back to keyboard and
    // mouse; in the equipment window the stick moves the selection from slot to slot (the input module and the
    // selectables' navigation) and the submit button equips the selected item.
    public class GamepadTests
    {
        [Fact]
        public void APluggedPadSwitchesToControllerModeBacksOutOfThePauseMenuAndUnpluggingPauses()
        {
            using GameSession game = GameSession.OpenMenu("gamepad", PlayerSave.Text(PlanetPropsBuilder.YardPoint, 100, 100, 100, new string[0], new string[0]));
            // The first Submit from the pad switches to controller mode and selects Play, the
            // menu's first button. The second opens the save list on the "gamepad" save.
            game.Devices.Gamepad(true);
            game.Tap("Submit");
            game.RunFor(0.2f);
            Assert.Equal("Play", EventSystem.current.currentSelectedGameObject.name);
            game.Tap("Submit");
            game.RunFor(0.2f);
            Assert.Equal("gamepad", EventSystem.current.currentSelectedGameObject.name);
            // Back closes the save list and returns the selection to Play.
            game.Tap("Back");
            game.RunFor(0.2f);
            Assert.Null(PlayerDevices.FindUi("SaveFilesContainer"));
            Assert.Equal("Play", EventSystem.current.currentSelectedGameObject.name);
            // Play, then the save, by the pad alone.
            game.Tap("Submit");
            game.Tap("Submit");
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.RunFor(1.5f);
            game.Devices.Tap("Escape");
            game.RunFor(0.2f);
            Assert.True(GamepadConfig.Instance.GetIsUsingController());
            // The pause menu opens with Save selected and the back hint shown.
            Assert.Equal("Save", EventSystem.current.currentSelectedGameObject.name);
            Assert.True(GamepadConfig.Instance.transform.Find("Back").gameObject.activeSelf);

            game.Devices.Tap("Back");
            game.RunFor(0.2f);
            Assert.Null(PlayerDevices.FindUi("UiWindowPause"));
            // Unplugging the pad reopens the pause menu.
            game.Devices.Gamepad(false);
            game.RunFor(0.2f);
            Assert.NotNull(PlayerDevices.FindUi("UiWindowPause"));
            // A key press leaves controller mode.
            game.Devices.Tap("Escape");
            Assert.False(GamepadConfig.Instance.GetIsUsingController());
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void ThePadsStickMovesThroughTheBackpackAndItsSubmitEquipsTheSelectedItem()
        {
            using GameSession game = GameSession.StartWithSaveFile("pad", PlayerSave.Text(PlanetPropsBuilder.YardPoint, 100, 100, 100, new[] { "Iron", "OxygenTank1" }, new string[0]));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.Devices.Gamepad(true);
            game.Devices.Tap("OpenInventory");
            game.RunFor(0.3f);
            Assert.Contains("Name: Iron", game.Devices.Screen());
            // One push down and release moves the selection one slot, from the iron to the oxygen
            // tank.
            game.Devices.Move(0, -1);
            game.Devices.Move(0, 0);
            game.RunFor(0.1f);
            Assert.Contains("Name: Oxygen", game.Devices.Screen());

            // Submit equips the selected tank.
            game.Devices.Tap("Submit");
            game.RunFor(0.3f);
            Assert.Equal("OxygenTank1", game.Player.GetPlayerEquipment().GetInventory().GetInsideWorldObjects().Single().GetGroup().GetId());
            game.Devices.Tap("Back");
            game.RunFor(0.2f);
            Assert.Null(PlayerDevices.FindUi("UiWindowEquipment"));
            Assert.Empty(game.Exceptions);
        }
    }
}
