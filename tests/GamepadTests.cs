using SpaceCraft.Host;
using UnityEngine.EventSystems;
using Xunit;

namespace SpaceCraft.Tests
{
    // J42: with a pad plugged in and used, GamepadConfig switches to controller mode, selects the open window's first
    // button and shows the back hint; the pad's back action closes the window; unplugging the pad pauses the game and a
    // key press goes back to keyboard and mouse.
    public class GamepadTests
    {
        [Fact]
        public void APluggedPadSwitchesToControllerModeBacksOutOfThePauseMenuAndUnpluggingPauses()
        {
            using GameSession game = GameSession.Start("gamepad");
            game.RunFor(1.5f);
            Assert.False(GamepadConfig.Instance.GetIsUsingController());
            game.Devices.Gamepad(true);
            game.Devices.Tap("Escape");
            game.RunFor(0.2f);
            Assert.True(GamepadConfig.Instance.GetIsUsingController());
            Assert.Equal("Save", EventSystem.current.currentSelectedGameObject.name);
            Assert.True(GamepadConfig.Instance.transform.Find("Back").gameObject.activeSelf);

            game.Devices.Tap("Back");
            game.RunFor(0.2f);
            Assert.Null(PlayerDevices.FindUi("UiWindowPause"));
            game.Devices.Gamepad(false);
            game.RunFor(0.2f);
            Assert.NotNull(PlayerDevices.FindUi("UiWindowPause"));
            game.Devices.Tap("Escape");
            Assert.False(GamepadConfig.Instance.GetIsUsingController());
            Assert.Empty(game.Exceptions);
        }
    }
}
