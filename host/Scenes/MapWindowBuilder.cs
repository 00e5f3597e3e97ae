using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // The map window (UiWindowMap): the map camera high above the planet, the map rockets it reads, the zoom indicator,
    // the rocket icons, the camera view (or the text shown without a map rocket), the move arrows (shown with a fourth
    // tier map rocket) and the gamepad's zoom hint; and the map's displayer (MapDisplayerHandler), shown with the window, holding the markers.
    public static class MapWindowBuilder
    {
        public static void Build(GameObject windows, GameAssets assets)
        {
            GameObject window = Ui.Node("UiWindowMap", windows, false);
            UiWindowMap map = window.AddComponent<UiWindowMap>();
            map.title = Ui.Text("Title", window, "Map");
            GameObject cameraObject = new GameObject("MapCamera");
            cameraObject.transform.position = new Vector3(0, 1000, 0);
            cameraObject.transform.rotation = Quaternion.Euler(90, 0, 0);
            map.cameraMap = cameraObject.AddComponent<Camera>();
            map.cameraMap.orthographic = true;
            cameraObject.SetActive(false);
            map.groupRocketMapT1 = assets.Groups["RocketMap1"];
            map.groupRocketMapT2 = assets.Groups["RocketMap2"];
            map.groupRocketInformations1 = assets.Groups["RocketInformations1"];
            map.indicator = Ui.Node("ZoomIndicator", window);
            map.minIndicatorY = -100;
            map.maxIndicatorY = 100;
            map.rocket2Icon = Ui.Image("Rocket2Icon", window).gameObject;
            map.rocket3Icon = Ui.Image("Rocket3Icon", window).gameObject;
            map.rocket4Icon = Ui.Image("Rocket4Icon", window).gameObject;
            map.cameraView = Ui.Node("CameraView", window);
            map.noCameraView = Ui.Text("NoCameraView", window, "Send a map rocket to space to see the planet from above").gameObject;
            map.moveArrowsObject = Ui.Node("MoveArrows", window);
            map.groupRocketMapT4 = assets.Groups["RocketMap4"];
            Arrow("Up", map.moveArrowsObject, map.OnChangeUpDown, true, "^");
            Arrow("Down", map.moveArrowsObject, map.OnChangeUpDown, false, "v");
            Arrow("Left", map.moveArrowsObject, map.OnChangeLeftRight, false, "<");
            Arrow("Right", map.moveArrowsObject, map.OnChangeLeftRight, true, ">");
            map.inputNavigate = assets.Controls.Reference("Navigate");
            map.inputZoom = assets.Controls.Reference("MapZoom");
            map.gamepadButtonZoom = Ui.Node("GamepadZoom", window, false);

            GameObject displayerObject = Ui.Node("MapDisplayer", windows);
            MapDisplayerHandler displayer = displayerObject.AddComponent<MapDisplayerHandler>();
            displayer.uiContainer = Ui.Node("Markers", displayerObject);
            displayer.mapMarkerGameObject = MapPrefabs.Marker();
        }

        private static void Arrow(string name, GameObject parent, UnityEngine.Events.UnityAction<bool> onClick, bool direction, string label)
        {
            Button button = Ui.Node(name, parent).AddComponent<Button>();
            PersistentCalls.Add(button.onClick, onClick, direction);
            Ui.Text("Label", button.gameObject, label);
        }
    }
}
