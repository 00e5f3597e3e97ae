using SpaceCraft.Host;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    // J08: the look input turns the player and tilts the camera by the options' mouse sensitivity; the
    // move and run inputs carry the player's CharacterController at PlayerMovable's speeds; in the pond the player swims.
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
            Assert.Empty(game.Exceptions);
        }
    }
}
