/*
 * Builds three terraformation building prefabs, each by handing WorldPrefabs.Building a name, a
 * size and a lambda that adds components to the root and to its model. The drill hangs a light, a
 * looping generated clip and RequireEnergy on its parts. The two screens turn with
 * FrontToPlayer(root, 0) and build canvases under the model whose text and image nodes are wired
 * into the screen components. Every lambda ends with BuildingPrefabs.Deconstructible(root, model).
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The terraformation buildings' prefabs: a drill (it runs on energy: its lamp and its looping sound switch with it)
    // the terraformation screen (ScreenTerraStage on a canvas: the current and next stage and the progress) and the
    // terraformation levels' screen (ScreenTerraLevels: the units' values on its canvas without or with the biomass).
    public static class TerraformPrefabs
    {
        public static GameObject Drill()
        {
            return WorldPrefabs.Building("Drill1", new Vector3(1.5f, 3, 1.5f), (root, model) =>
            {
                GameObject lamp = new GameObject("Lamp");
                lamp.transform.SetParent(model.transform, false);
                lamp.AddComponent<Light>();
                AudioSource sound = model.AddComponent<AudioSource>();
                // The clip holds 44100 × 4 samples at 44100 Hz, so it lasts four seconds, on one
                // channel; no sample data is written to it here.
                sound.clip = AudioClip.Create("DrillLoop", 44100 * 4, 1, 44100, false);
                sound.loop = true;
                // Play is started while the prefab is built; with loop set, the four-second clip
                // repeats.
                sound.Play();
                root.AddComponent<RequireEnergy>();
                BuildingPrefabs.Deconstructible(root, model);
            });
        }

        public static GameObject TerraformationScreen()
        {
            return WorldPrefabs.Building("ScreenTerraStage", new Vector3(1, 1.5f, 0.2f), (root, model) =>
            {
                // The platform prefabs call the one-argument form; the screens pass 0 as the
                // second argument.
                ConstructionPrefabs.FrontToPlayer(root, 0);
                GameObject canvas = Ui.Canvas("ScreenTerraStageCanvas", model);
                ScreenTerraStage screen = canvas.AddComponent<ScreenTerraStage>();
                screen.updateInterval = 1;
                // The stage images, names and progress text are all children of this Evolution
                // node.
                screen.evolutionContainer = Ui.Node("Evolution", canvas);
                screen.currentStageImage = Ui.Image("CurrentStageImage", screen.evolutionContainer);
                screen.currentStageName = Ui.Text("CurrentStage", screen.evolutionContainer);
                screen.nextStageImage = Ui.Image("NextStageImage", screen.evolutionContainer);
                screen.nextStageName = Ui.Text("NextStage", screen.evolutionContainer);
                screen.percentageProcess = Ui.Text("StageProgress", screen.evolutionContainer);
                // Done is made directly under the canvas, beside Evolution rather than inside it,
                // and is given false as its third argument.
                screen.doneContainer = Ui.Node("Done", canvas, false);
                BuildingPrefabs.Deconstructible(root, model);
            });
        }

        public static GameObject TerraformationLevelsScreen()
        {
            return WorldPrefabs.Building("ScreenTerraformation", new Vector3(1, 1.5f, 0.2f), (root, model) =>
            {
                ConstructionPrefabs.FrontToPlayer(root, 0);
                // The component sits on the model, while the two canvases it switches between are
                // separate children built by LevelsCanvas.
                ScreenTerraLevels screen = model.AddComponent<ScreenTerraLevels>();
                screen.canvasNoBiomass = LevelsCanvas("CanvasNoBiomass", model, DataConfig.WorldUnitType.Terraformation, DataConfig.WorldUnitType.Oxygen,
                    DataConfig.WorldUnitType.Heat, DataConfig.WorldUnitType.Pressure);
                // The same four units as the canvas above plus Biomass, so this canvas gets five
                // texts.
                screen.canvasBiomass = LevelsCanvas("CanvasBiomass", model, DataConfig.WorldUnitType.Terraformation, DataConfig.WorldUnitType.Oxygen,
                    DataConfig.WorldUnitType.Heat, DataConfig.WorldUnitType.Pressure, DataConfig.WorldUnitType.Biomass);
                BuildingPrefabs.Deconstructible(root, model);
            });
        }

        // A canvas of the levels' screen: a text named "Level<type>" with each unit's value (WorldUnitsDisplayer).
        private static GameObject LevelsCanvas(string name, GameObject model, params DataConfig.WorldUnitType[] units)
        {
            GameObject canvas = Ui.Canvas(name, model);
            WorldUnitsDisplayer values = canvas.AddComponent<WorldUnitsDisplayer>();
            values.updateInterval = 1;
            // textFields and correspondingUnit are filled in the same order, so index i of one
            // matches index i of the other. For the biomass canvas, index 4 is the "LevelBiomass"
            // text and Biomass. With no units, both lists stay empty.
            values.textFields = new List<TextMeshProUGUI>();
            values.correspondingUnit = new List<DataConfig.WorldUnitType>(units);
            foreach (DataConfig.WorldUnitType unit in units)
            {
                // The enum value's name is appended, so Oxygen yields a text named "LevelOxygen".
                values.textFields.Add(Ui.Text("Level" + unit, canvas));
            }
            return canvas;
        }
    }
}
