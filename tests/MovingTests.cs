using SpaceCraft.Host;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    // J08: the look input turns the player and tilts the camera by the options' mouse sensitivity and axis inversion; the
    // move and run inputs carry the player's CharacterController at PlayerMovable's speeds; in the pond the player swims;
    // the emote input shows the player in third person (PlayerThirdPersonView) until the back input.
    public class MovingTests
    {
        [Fact]
        public void TheLookTurnsThePlayerWhoWalksRunsAndSwimsInThePond()
        {
            using GameSession game = GameSession.StartWithSaveFile("moving", PlayerSave.Text(PlanetPropsBuilder.YardPoint, 100, 100, 100, new string[0], new string[0]));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.RunFor(1.5f);
            PlayerMainController player = game.Player;
            Transform camera = player.GetPlayerLookable().m_Camera;
            game.Devices.Look(1500, 0);
            Assert.InRange(player.transform.eulerAngles.y, 269.5f, 270.5f);
            game.Devices.Look(0, -100);
            Assert.InRange(camera.localEulerAngles.x, 11.9f, 12.1f);

            Vector3 start = player.transform.position;
            game.Devices.Move(0, 1);
            game.RunFor(0.5f);
            Assert.InRange(Vector3.Distance(start, player.transform.position), 2.4f, 2.6f);
            game.Devices.Press("Run");
            game.RunFor(0.5f);
            Assert.InRange(Vector3.Distance(start, player.transform.position), 6.7f, 7.1f);
            game.Devices.Release("Run");
            game.RunFor(0.3f);
            game.Devices.Move(0, 0);
            game.RunFor(0.5f);
            Assert.True(player.GetPlayerMovable().isSwimming);

            game.Devices.Tap("Escape");
            game.RunFor(0.3f);
            Assert.True(game.Devices.Click("UiWindowPause/Options"));
            game.RunFor(0.3f);
            Assert.True(game.Devices.Click("InvertMouseY"));
            Assert.True(game.Devices.Click("Apply"));
            game.RunFor(0.3f);
            Assert.True(game.Devices.Click("UiWindowPause/BackToGame"));
            game.RunFor(0.3f);
            game.Devices.Look(0, -100);
            Assert.InRange(camera.localEulerAngles.x, -0.1f, 0.1f);

            game.Devices.Tap("Emote");
            Assert.True(player.GetPlayerThirdPersonView().GetIsActive());
            Assert.True(player.transform.Find("Model").gameObject.activeSelf);
            game.Devices.Tap("Escape");
            game.RunFor(0.2f);
            Assert.False(player.GetPlayerThirdPersonView().GetIsActive());
            Assert.Empty(game.Exceptions);
        }
    }
}
