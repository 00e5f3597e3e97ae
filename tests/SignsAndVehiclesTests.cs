/*
 * Four tests drive a hosted game with taps, stick moves, held buttons and UI clicks. They place
 * buildings through Place, which creates a world object around the player and runs a second of
 * game time so it can be instantiated. The first two save through the pause menu, call Restart on
 * the same name and find their objects again through WorldObjectsHandler. Each test ends by
 * asserting that its session logged no exceptions.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using SpaceCraft.Host;
using Xunit;

namespace SpaceCraft.Tests
{
    // The player writes on a sign, colours lamps, teleports, hides the beacons; drives a vehicle and sends it
    // back to its garage.
    public class SignsAndVehiclesTests
    {
        [Fact]
        public void SignTextLampColoursTeleporterAndBeaconsAsThePlayerUsesThem()
        {
            using GameSession game = GameSession.Start("j37");
            Transform player = game.Player.transform;
            // Start position and facing are read once; the placements below are measured from
            // them.
            Vector3 start = player.position;
            WindowsHandler windows = Managers.GetManager<WindowsHandler>();
            // The beacon goes twenty metres ahead and the sign three metres ahead. Both face the
            // player, so the next Action reaches the sign.
            GameObject beacon = Place(game, "Beacon1", start + player.forward * 20);
            GameObject sign = Place(game, "Sign", start + player.forward * 3f);
            GameObject beaconMark = beacon.transform.Find("BeaconCanvas").gameObject;
            Assert.True(beaconMark.activeSelf);

            game.Tap("Action");
            game.RunFor(0.1f);
            // Action on the sign opens text input. While that window is open, the beacon's mark is
            // hidden.
            Assert.Equal(DataConfig.UiType.TextInput, windows.GetOpenedUi());
            Assert.False(beaconMark.activeSelf);
            // Typing into the field also closes the window, as the next assert shows.
            Assert.True(game.Devices.Type("InputField", "North base"));
            Assert.False(windows.GetHasUiOpen());
            Assert.Equal("North base", sign.GetComponentInChildren<TextMeshProUGUI>().text);

            // At 2.3 m the lamp stands between the player and the sign at 3 m, so Action now
            // reaches the lamp.
            GameObject lamp = Place(game, "Lamp1", start + player.forward * 2.3f);
            game.Tap("Action");
            Assert.Equal(DataConfig.UiType.ColorPicker, windows.GetOpenedUi());
            // Holding Hue for two seconds moves the colour away from white.
            game.Devices.Press("Hue");
            game.RunFor(2f);
            game.Devices.Release("Hue");
            Color chosen = lamp.GetComponentInChildren<Light>().color;
            Assert.NotEqual(Color.white, chosen);
            Assert.True(game.Devices.Click("CopyColor"));
            game.Tap("Escape");
            // The second lamp, at 1.7 m, is nearer still. It takes the copied colour through
            // PasteColor.
            GameObject secondLamp = Place(game, "Lamp1", start + player.forward * 1.7f);
            game.Tap("Action");
            Assert.True(game.Devices.Click("PasteColor"));
            game.Tap("Escape");
            Assert.Equal(chosen, secondLamp.GetComponentInChildren<Light>().color);

            // The far teleporter is forty metres along z from the start. The player's own
            // teleporter is 1.2 m ahead.
            GameObject far = Place(game, "Teleporter1", start + new Vector3(0, 0, 40));
            GameObject own = Place(game, "Teleporter1", start + player.forward * 1.2f);
            // Backs the player away until more than three metres from the near teleporter, then
            // stops.
            game.Devices.Move(0, -1);
            Assert.True(game.RunUntil(() => Vector3.Distance(own.transform.position, player.position) > 3, 5f));
            game.Devices.Move(0, 0);
            // With no window open, the first beacon's mark shows again.
            Assert.True(beaconMark.activeSelf);
            game.Tap("Action");
            Assert.Equal(DataConfig.UiType.Teleporter, windows.GetOpenedUi());
            GameObject line = PlayerDevices.FindUi("Line(Clone)");
            // The far teleporter lies at start + (0, 0, 40). So this text expects the player to
            // have started at 500, 20, 500.
            Assert.Equal("500 : 20 : 540", line.GetComponentInChildren<TextMeshProUGUI>().text);
            // Only one line is listed: the far teleporter, not the one being used.
            Assert.Equal(1, line.transform.parent.childCount);
            Assert.True(game.Devices.Click("Line(Clone)"));
            game.RunFor(2f);
            Assert.True(Vector3.Distance(far.transform.position, player.position) < 0.1f, "player at " + player.position);

            // A second beacon goes 1.5 m ahead of where the teleport left the player.
            GameObject nearMark = Place(game, "Beacon1", player.position + player.forward * 1.5f).transform.Find("BeaconCanvas").gameObject;
            Assert.True(nearMark.activeSelf);
            // The mark is drawn in screen space: its x and y equal BeaconTop's screen projection,
            // with depth dropped.
            Vector3 onScreen = Camera.main.WorldToScreenPoint(nearMark.transform.parent.Find("BeaconTop").position);
            Assert.True(Vector3.Distance(new Vector3(onScreen.x, onScreen.y, 0), nearMark.transform.position) < 0.01f);
            Assert.False(beaconMark.activeSelf);
            // Two Actions on the near beacon turn its mark off and then back on.
            game.Tap("Action");
            game.RunFor(0.1f);
            Assert.False(nearMark.activeSelf);
            game.Tap("Action");
            game.RunFor(0.1f);
            Assert.True(nearMark.activeSelf);
            game.Tap("Escape");
            Assert.True(game.Devices.Click("UiWindowPause/Save"));

            Assert.Empty(game.Exceptions);
            using GameSession second = game.Restart("j37");
            Assert.Contains(WorldObjectsHandler.Instance.GetConstructedWorldObjects(), wo => wo.GetText() == "North base");
            // Exactly two constructed objects carry the chosen colour: the two lamps.
            Assert.Equal(2, WorldObjectsHandler.Instance.GetConstructedWorldObjects().Count(wo => wo.GetColor() == chosen));
            Assert.Empty(second.Exceptions);
        }

        [Fact]
        public void PlayerTakesControlOfAVehicleDrivesItAndLeavesIt()
        {
            using GameSession game = GameSession.Start("j38");
            Transform player = game.Player.transform;
            Vector3 ahead = player.forward;
            // In Unity's left-handed axes, Cross(forward, up) points to the player's left. For
            // example, forward (0, 0, 1) gives (-1, 0, 0).
            Vector3 left = Vector3.Cross(ahead, Vector3.up);
            // Facing left, the vehicle drives across the player's view rather than toward the
            // player.
            Transform vehicle = Place(game, "Vehicle1", player.position + ahead * 3, left).transform;
            Vector3 start = vehicle.position;
            // Action takes the seat, and Move(0, 1) drives forward.
            game.Tap("Action");
            game.Devices.Move(0, 1);
            game.RunFor(3f);
            // The displacement is projected on the left direction and must come to between 8 and
            // 10 metres after three seconds.
            Assert.InRange(Vector3.Dot(vehicle.position - start, left), 8f, 10f);
            Assert.True(Vector3.Distance(vehicle.Find("Seat").position, player.position) < 0.1f, "player at " + player.position);
            // Forward plus right turns the nose from left toward the original forward. A dot
            // product above 0.5 means within 60 degrees of it.
            game.Devices.Move(1, 1);
            game.RunFor(1f);
            Assert.True(Vector3.Dot(vehicle.forward, ahead) > 0.5f, "turned to " + vehicle.forward);
            // Reverses for 2.5 s, then stops and waits a second so the vehicle has settled before
            // its position is kept.
            game.Devices.Move(0, -1);
            game.RunFor(2.5f);
            game.Devices.Move(0, 0);
            game.RunFor(1f);
            Vector3 parked = vehicle.position;
            // CloseUi leaves the vehicle and puts the player down within three metres of it.
            game.Tap("CloseUi");
            game.RunFor(1f);
            Assert.False(Managers.GetManager<WindowsHandler>().GetHasUiOpen());
            Vector3 afterLeaving = player.position;
            Assert.True(Vector3.Distance(afterLeaving, parked) < 3f, "player at " + afterLeaving);
            // The player walks off while the vehicle stays exactly where it was parked, so input
            // no longer reaches it.
            game.Devices.Move(0, 1);
            game.RunFor(1f);
            game.Devices.Move(0, 0);
            Assert.True(Vector3.Distance(player.position, afterLeaving) > 3f);
            Assert.Equal(parked, vehicle.position);
            // The id finds the same world object in the reloaded session.
            int vehicleId = vehicle.GetComponent<WorldObjectAssociated>().GetWorldObject().GetId();
            game.Tap("Escape");
            Assert.True(game.Devices.Click("UiWindowPause/Save"));

            Assert.Empty(game.Exceptions);
            using GameSession second = game.Restart("j38");
            // The position comes from the loaded world object, not from a scene object, and must
            // be within one centimetre.
            Assert.True(Vector3.Distance(parked, WorldObjectsHandler.Instance.GetWorldObjectViaId(vehicleId).GetPosition()) < 0.01f);
            Assert.Empty(second.Exceptions);
        }

        [Fact]
        public void VehicleEquipmentChipsEnlargeItsInventoriesAndRaiseItsSpeed()
        {
            // The player starts from a save at 500, 20, 500 that carries these four chips.
            string[] chips = { "VehicleStorage1", "VehicleExpansion1", "VehicleSpeed1", "VehicleLogistics1" };
            using GameSession game = GameSession.StartWithSaveFile("j38", PlayerSave.Text(new Vector3(500, 20, 500), 100, 100, 100, chips, new string[0]));
            // StartWithSaveFile does not wait for the player, so this allows up to sixty seconds
            // for the join.
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            Transform player = game.Player.transform;
            Vector3 start = player.position;
            // At 4.5 m, Action opens the vehicle's inventories as a Container window.
            Transform vehicle = Place(game, "Vehicle1", start + player.forward * 4.5f).transform;
            game.Tap("Action");
            Assert.Equal(DataConfig.UiType.Container, Managers.GetManager<WindowsHandler>().GetOpenedUi());
            foreach (string chip in chips)
            {
                // Each click moves a chip into the vehicle. The assert message names the chip that
                // could not be clicked.
                Assert.True(game.Devices.Click("Grid/" + chip), chip);
            }
            game.Tap("Escape");
            WorldObject worldObject = vehicle.GetComponent<WorldObjectAssociated>().GetWorldObject();
            Assert.Equal(12, InventoriesHandler.Instance.GetInventoryById(worldObject.GetLinkedInventoryId()).GetSize());
            // The first secondary inventory is the equipment that holds the chips.
            Inventory equipment = InventoriesHandler.Instance.GetInventoryById(worldObject.GetSecondaryInventoriesId()[0]);
            // The expansion's room beyond its own slot: 2 slots grow to 4, all the chips in.
            Assert.Equal(4, equipment.GetSize());
            Assert.Equal(4, equipment.GetInsideWorldObjects().Count);

            // A step aside, off the equipment slot, to the body: 35 m/s at full throttle (27 without the speed chip).
            game.Devices.Move(1, 0);
            // Sidesteps for at most a second, until more than 0.7 m from the start.
            game.RunUntil(() => Vector3.Distance(player.position, start) > 0.7f, 1f);
            game.Devices.Move(0, 0);
            game.RunFor(0.5f);
            game.Tap("Action");
            game.Devices.Move(0, 1);
            // Nineteen seconds brings the vehicle up to speed. The distance covered in the next
            // second is then its speed: 35 m, give or take half a metre.
            game.RunFor(19f);
            Vector3 before = vehicle.position;
            game.RunFor(1f);
            Assert.InRange(Vector3.Distance(vehicle.position, before), 34.5f, 35.5f);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void BackToGarageListsTheVehiclesBringsTheChosenOneThenCoolsDown()
        {
            using GameSession game = GameSession.Start("j38");
            Transform player = game.Player.transform;
            // The vehicle is placed at offset (60, 0, 40). The line at 361 therefore reads 560 :
            // 20 : 540 when the player stands at 500, 20, 500.
            Transform vehicle = Place(game, "Vehicle1", player.position + new Vector3(60, 0, 40)).transform;
            // The garage is five metres ahead, turned sideways to the player.
            Transform garage = Place(game, "VehicleGarage1", player.position + player.forward * 5, Vector3.Cross(player.forward, Vector3.up)).transform;
            game.Tap("Action");
            Assert.Equal(DataConfig.UiType.VehicleBackToGarage, Managers.GetManager<WindowsHandler>().GetOpenedUi());
            // The window opens on a waiting screen that counts from 4s, with no vehicle lines yet.
            Assert.Equal("4s", PlayerDevices.FindUi("WaitingScreen/Timer").GetComponent<TextMeshProUGUI>().text);
            Assert.Null(PlayerDevices.FindUi("Line(Clone)"));
            // After five seconds, the waiting screen is gone and the vehicle list shows.
            game.RunFor(5f);
            Assert.Null(PlayerDevices.FindUi("WaitingScreen"));
            GameObject line = PlayerDevices.FindUi("Line(Clone)");
            Assert.Equal("560 : 20 : 540", line.GetComponentInChildren<TextMeshProUGUI>().text);
            // Choosing the vehicle closes the window. Within a second, the vehicle sits on the
            // garage's position.
            Assert.True(game.Devices.Click("Line(Clone)"));
            Assert.False(Managers.GetManager<WindowsHandler>().GetHasUiOpen());
            game.RunFor(1f);
            Assert.True(Vector3.Distance(garage.position, vehicle.position) < 0.01f, "vehicle at " + vehicle.position);

            game.Tap("Action");
            // Using the garage again shows a cooldown between 595 and 600 seconds. TrimEnd removes
            // the 's' so the number can be parsed.
            Assert.InRange(int.Parse(PlayerDevices.FindUi("WaitingScreen/Timer").GetComponent<TextMeshProUGUI>().text.TrimEnd('s')), 595, 600);
            Assert.Null(PlayerDevices.FindUi("Line(Clone)"));
            Assert.Empty(game.Exceptions);
        }

        // Placed facing the player, or facing that way.
        private static GameObject Place(GameSession game, string groupId, Vector3 position, Vector3? facing = null)
        {
            GameObject placed = null;
            // LookRotation of the player's backward vector turns the object toward the player. The
            // result callback keeps the instantiated GameObject.
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId(groupId), position, Quaternion.LookRotation(facing ?? -game.Player.transform.forward), result: go => placed = go);
            // The object is only returned after a second of game time. If it has not been
            // instantiated by then, the method returns null.
            game.RunFor(1f);
            return placed;
        }
    }
}
