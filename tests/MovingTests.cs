/*
 * Drives the player through simulated input devices in game sessions, started from a save or from
 * scratch, and checks transforms, camera angles and component state after stepping the game for
 * set durations. Each test owns its session through a using declaration, waits for the player to
 * join when a save file is loaded, and ends by asserting that no exception was recorded. The
 * jetpack test measures lift with EquipmentTests.JumpAndJetpack, and the rocket test measures
 * shake with CameraShift.
 */
using SpaceCraft.Host;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    // The look input turns the player and tilts the camera by the options' mouse sensitivity and axis inversion; the
    // move and run inputs carry the player's CharacterController at PlayerMovable's speeds; in the pond the player swims;
    // the emote input shows the player in third person (PlayerThirdPersonView) until the back input, as a chair's Action
    // does (sitting on its seat); the jetpack does not lift in a no-fly zone; Unstuck lifts the player 2.5 m; the dev toggles (the HUD's) act only with the dev key held;
    // a rocket's lift-off shakes the camera (PlayerCameraShake) as far as the screen shake option says.
    public class MovingTests
    {
        /// <summary>
        /// One session runs every step in order, so each check starts from the position, camera
        /// angle and options the earlier steps left behind.
        /// </summary>
        [Fact]
        public void TheLookTurnsThePlayerWhoWalksRunsAndSwimsInThePond()
        {
            using GameSession game = GameSession.StartWithSaveFile("moving", PlayerSave.Text(PlanetPropsBuilder.YardPoint, 100, 100, 100, new string[0], new string[0]));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.RunFor(1.5f);
            PlayerMainController player = game.Player;
            Transform camera = player.GetPlayerLookable().m_Camera;
            game.Devices.Look(1500, 0);
            // A horizontal look of 1500 is expected to end at a yaw of 270 degrees, give or take
            // half a degree.
            Assert.InRange(player.transform.eulerAngles.y, 269.5f, 270.5f);
            game.Devices.Look(0, -100);
            Assert.InRange(camera.localEulerAngles.x, 11.9f, 12.1f);

            // Both the walk and the run are measured from this one point, so the run's range of
            // 6.7 to 7.1 includes the 2.4 to 2.6 m already walked.
            Vector3 start = player.transform.position;
            game.Devices.Move(0, 1);
            game.RunFor(0.5f);
            Assert.InRange(Vector3.Distance(start, player.transform.position), 2.4f, 2.6f);
            game.Devices.Press("Run");
            game.RunFor(0.5f);
            Assert.InRange(Vector3.Distance(start, player.transform.position), 6.7f, 7.1f);
            game.Devices.Release("Run");
            // The player goes on walking for 0.3 s after Run is released, then stops; swimming is
            // only true if that path ends in the pond.
            game.RunFor(0.3f);
            game.Devices.Move(0, 0);
            game.RunFor(0.5f);
            Assert.True(player.GetPlayerMovable().isSwimming);

            // Inversion is set in the pause menu's options, applied, and the game is resumed
            // before the next look, so that look reads the new setting.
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
            // With Y inverted, the same look of -100 undoes the earlier 12 degree tilt, bringing
            // the pitch back to about zero.
            Assert.InRange(camera.localEulerAngles.x, -0.1f, 0.1f);

            // Emote switches to third person at once and shows the Model child; CloseUi ends the
            // view after 0.2 s.
            game.Devices.Tap("Emote");
            Assert.True(player.GetPlayerThirdPersonView().GetIsActive());
            Assert.True(player.transform.Find("Model").gameObject.activeSelf);
            game.Devices.Tap("CloseUi");
            game.RunFor(0.2f);
            Assert.False(player.GetPlayerThirdPersonView().GetIsActive());
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void TheJetpackDoesNotLiftInTheNoFlyZoneButDoesOutOfIt()
        {
            using GameSession game = GameSession.StartWithSaveFile("nofly", PlayerSave.Text(PlanetPropsBuilder.NoFlyZonePosition, 100, 100, 100, new string[0], new[] { "Jetpack1" }));
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            // In the zone the jump and jetpack gain less than 1.5 m; after backing out for 1.5 s
            // they must gain more than 3 m.
            Assert.True(EquipmentTests.JumpAndJetpack(game) < 1.5f);
            game.Devices.Move(0, -1);
            game.RunFor(1.5f);
            game.Devices.Move(0, 0);
            Assert.True(EquipmentTests.JumpAndJetpack(game) > 3f);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void ThePlayerSitsOnAChairAndGetsUp()
        {
            using GameSession game = GameSession.Start("chair");
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Chair1"), game.Player.transform.position + game.Player.transform.forward * 2, Quaternion.identity);
            // The chair stands 2 m ahead of the player, and the seat is expected 0.5 m above the
            // chair's base.
            Vector3 seat = game.Player.transform.position + game.Player.transform.forward * 2 + new Vector3(0, 0.5f, 0);
            // Looking down by 150 aims the Action at the chair.
            game.Devices.Look(0, -150);
            game.RunFor(0.3f);
            game.Devices.Tap("Action");
            game.RunFor(0.5f);
            Assert.True(Vector3.Distance(seat, game.Player.transform.position) < 0.01f, "at " + game.Player.transform.position);
            Assert.True(game.Player.GetPlayerThirdPersonView().GetIsActive());
            // CloseUi leaves third person without any game step in between; walking forward for
            // 0.5 s must then take the player more than 2 m from the seat.
            game.Devices.Tap("CloseUi");
            Assert.False(game.Player.GetPlayerThirdPersonView().GetIsActive());
            game.Devices.Move(0, 1);
            game.RunFor(0.5f);
            Assert.True(Vector3.Distance(seat, game.Player.transform.position) > 2f, "at " + game.Player.transform.position);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void UnstuckLiftsThePlayerTwoAndAHalfMetres()
        {
            using GameSession game = GameSession.Start("unstuck");
            game.RunFor(1f);
            // The ground height is read after 1 s, once the player has settled.
            float ground = game.Player.transform.position.y;
            game.Devices.Tap("Unstuck");
            // The lift is read right after the tap, with no step, so it must land between 2.45 and
            // 2.5 m.
            Assert.InRange(game.Player.transform.position.y - ground, 2.45f, 2.5f);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void TheDevTogglesActOnlyWithTheDevKeyHeld()
        {
            using GameSession game = GameSession.Start("devkey");
            game.RunFor(1f);
            // Without the dev key, ToggleUi leaves the HUD's UnitOxygen text on screen; with the
            // key held, the same tap hides it.
            game.Devices.Tap("ToggleUi");
            Assert.Contains("UnitOxygen:", game.Devices.Screen());
            game.Devices.Press("DevSecretKey");
            game.Devices.Tap("ToggleUi");
            Assert.DoesNotContain("UnitOxygen:", game.Devices.Screen());
            game.Devices.Release("DevSecretKey");
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void ARocketLiftOffShakesTheCameraUnlessTheScreenShakeOptionIsOff()
        {
            using GameSession game = GameSession.Start("shake");
            Vector3 pad = PlanetSceneBuilder.SpawnPoint + new Vector3(4, 0, 0.6f);
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Launchpad1"), pad, Quaternion.identity);
            // The rocket is placed 0.5 m above the pad so that it stands on it.
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("RocketOxygen1"), pad + new Vector3(0, 0.5f, 0), Quaternion.identity);
            game.RunFor(1.5f);
            game.Devices.Tap("Action");
            Assert.True(CameraShift(game) > 0.01f);

            game.Devices.Tap("Escape");
            game.RunFor(0.3f);
            Assert.True(game.Devices.Click("UiWindowPause/Options"));
            game.RunFor(0.3f);
            // A screen shake value of 0 turns the shake off once applied.
            PlayerDevices.FindUi("UiWindowOptions/ScreenShake").GetComponent<UnityEngine.UI.Slider>().value = 0;
            Assert.True(game.Devices.Click("Apply"));
            Assert.True(game.Devices.Click("UiWindowPause/BackToGame"));
            // A new rocket goes on the same pad for the second lift-off.
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("RocketOxygen1"), pad + new Vector3(0, 0.5f, 0), Quaternion.identity);
            game.RunFor(1f);
            game.Devices.Tap("Action");
            // With shake off the camera must stay exactly at its rest offset, so the largest shift
            // is 0.
            Assert.Equal(0f, CameraShift(game));
            Assert.Empty(game.Exceptions);
        }

        // How far the camera got from its place in the player in half a second.
        private static float CameraShift(GameSession game)
        {
            Transform camera = game.Player.GetPlayerLookable().m_Camera;
            float shift = 0;
            // Ten samples 0.05 s apart span half a second; the largest distance from the resting
            // local position (0, 1.6, 0) is kept, and 0 means the camera never moved.
            for (int i = 0; i < 10; i++)
            {
                game.RunFor(0.05f);
                shift = Mathf.Max(shift, Vector3.Distance(camera.localPosition, new Vector3(0, 1.6f, 0)));
            }
            return shift;
        }
    }
}
