using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The prefabs of signs and signals: a sign whose text the player writes, a lamp the player colours, a teleporter
    // that lists the others, and a beacon shown on the HUD (acting on it hides or shows every beacon).
    public static class SignalPrefabs
    {
        public static GameObject Sign()
        {
            return WorldPrefabs.Building("Sign", new Vector3(1, 2, 0.2f), (root, model) =>
            {
                root.AddComponent<TextProxy>();
                WorldObjectText text = root.AddComponent<WorldObjectText>();
                text.textContainer = Ui.Text("SignText", Ui.Canvas("SignCanvas", root));
                model.AddComponent<ActionTextWorldObject>().worldObjectText = text;
            });
        }

        // The lamp's light and screen take the colour chosen in the picker.
        public static GameObject Lamp()
        {
            return WorldPrefabs.Building("Lamp1", new Vector3(0.5f, 2, 0.5f), (root, model) =>
            {
                root.AddComponent<ColorProxy>();
                WorldObjectColor color = model.AddComponent<WorldObjectColor>();
                color.defaultColor = Color.white;
                color.gameObjectsToColor = new List<GameObject>();
                color.lights = new List<Light> { model.AddComponent<Light>() };
                color.images = new List<UnityEngine.UI.Image>();
                color.particles = new List<ParticleSystem>();
                model.AddComponent<ActionColorWorldObject>().worldObjectColor = color;
            });
        }

        // Acting on a teleporter opens the teleporter window; its text (TextProxy) names it in the others' lists.
        public static GameObject Teleporter()
        {
            return WorldPrefabs.Building("Teleporter1", new Vector3(1, 2, 1), (root, model) =>
            {
                root.AddComponent<TextProxy>();
                Serialized.Set(model.AddComponent<ActionOpenUi>(), "uiType", DataConfig.UiType.Teleporter);
                WorldPrefabs.Interactive(model, root.AddComponent<AudioSource>());
            });
        }

        // The beacon's HUD mark (a canvas with its label) follows the beacon's top on the screen.
        public static GameObject Beacon()
        {
            return WorldPrefabs.Building("Beacon1", new Vector3(0.5f, 2, 0.5f), (root, model) =>
            {
                MachineBeaconUpdater updater = root.AddComponent<MachineBeaconUpdater>();
                updater.canvas = Ui.Canvas("BeaconCanvas", root);
                Ui.Text("BeaconLabel", updater.canvas, "Beacon");
                updater.canvasPosition = new GameObject("BeaconTop");
                updater.canvasPosition.transform.SetParent(root.transform, false);
                updater.canvasPosition.transform.localPosition = new Vector3(0, 2.5f, 0);
                model.AddComponent<ActionBeacons>();
            });
        }
    }
}
