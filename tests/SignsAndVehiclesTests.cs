using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace SpaceCraft.Tests
{
    // J37, J38: the player writes on a sign, colours lamps, teleports, hides the beacons; drives a vehicle and sends it
    // back to its garage.
    public class SignsAndVehiclesTests
    {
        [Fact]
        public void SignTextLampColoursTeleporterAndBeaconsAsThePlayerUsesThem()
        {
            using GameSession game = GameSession.Start("j37");
            Transform player = game.Player.transform;
            Vector3 start = player.position;
            WindowsHandler windows = Managers.GetManager<WindowsHandler>();
            GameObject beacon = Place(game, "Beacon1", start + player.forward * 20);
            GameObject sign = Place(game, "Sign", start + player.forward * 3f);
            GameObject beaconMark = beacon.transform.Find("BeaconCanvas").gameObject;
            Assert.True(beaconMark.activeSelf);
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));

            game.Tap("Action");
            game.RunFor(0.1f);
            Assert.Equal(DataConfig.UiType.TextInput, windows.GetOpenedUi());
            Assert.NotNull(Camera.main);
            Assert.False(beaconMark.activeSelf);
            Type("InputField", "North base");
            game.Tap("PressEnter");
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));
            Assert.False(windows.GetHasUiOpen());
            Assert.Equal("North base", sign.GetComponentInChildren<TextMeshProUGUI>().text);

            GameObject lamp = Place(game, "Lamp1", start + player.forward * 2.3f);
            game.Tap("Action");
            Assert.Equal(DataConfig.UiType.ColorPicker, windows.GetOpenedUi());
            game.Boot.Assets.Controls.Reference("Hue").action.Press();
            game.RunFor(2f);
            game.Boot.Assets.Controls.Reference("Hue").action.Release();
            Color chosen = lamp.GetComponentInChildren<Light>().color;
            Assert.NotEqual(Color.white, chosen);
            Pointer.Click(PlayerDevicesFind("CopyColor"));
            game.Tap("Escape");
            GameObject secondLamp = Place(game, "Lamp1", start + player.forward * 1.7f);
            game.Tap("Action");
            Pointer.Click(PlayerDevicesFind("PasteColor"));
            game.Tap("Escape");
            Assert.Equal(chosen, secondLamp.GetComponentInChildren<Light>().color);

            GameObject far = Place(game, "Teleporter1", start + new Vector3(0, 0, 40));
            Place(game, "Teleporter1", start + player.forward * 1.2f);
            Assert.True(beaconMark.activeSelf);
            game.Tap("Action");
            Assert.Equal(DataConfig.UiType.Teleporter, windows.GetOpenedUi());
            GameObject line = PlayerDevicesFind("Line(Clone)");
            Assert.Equal("500 : 20 : 540", line.GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.Single(line.transform.parent.GetComponentsInChildren<UiClickList>(true).Single().grid.transform.Cast<Transform>());
            Pointer.Click(line);
            game.RunFor(2f);
            Assert.True(Vector3.Distance(far.transform.position, player.position) < 0.1f, "player at " + player.position);

            Assert.Empty(game.Exceptions);
            using GameSession second = game.Restart("j37");
            Assert.Contains(WorldObjectsHandler.Instance.GetConstructedWorldObjects(), wo => wo.GetText() == "North base");
            Assert.Equal(2, WorldObjectsHandler.Instance.GetConstructedWorldObjects().Count(wo => wo.GetColor() == chosen));
            Assert.Empty(second.Exceptions);
        }

        private static GameObject Place(GameSession game, string groupId, Vector3 position)
        {
            GameObject placed = null;
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId(groupId), position, Quaternion.LookRotation(-game.Player.transform.forward), result: go => placed = go);
            game.RunFor(1f);
            return placed;
        }

        private static GameObject PlayerDevicesFind(string name)
        {
            return Object.FindObjectsByType<RectTransform>(FindObjectsSortMode.None).First(node => node.name == name && node.gameObject.activeInHierarchy).gameObject;
        }

        private static void Type(string field, string text)
        {
            PlayerDevicesFind(field).GetComponent<TMP_InputField>().text = text;
        }
    }
}
