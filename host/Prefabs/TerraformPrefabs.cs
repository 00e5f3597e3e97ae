using UnityEngine;

namespace SpaceCraft.Host
{
    // The terraformation buildings' prefabs: a drill (it runs on energy: its lamp and its looping sound switch with it)
    // and the terraformation screen (ScreenTerraStage on a canvas: the current and next stage and the progress).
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
                sound.clip = AudioClip.Create("DrillLoop", 44100 * 4, 1, 44100, false);
                sound.loop = true;
                sound.Play();
                root.AddComponent<RequireEnergy>();
                BuildingPrefabs.Deconstructible(root, model);
            });
        }

        public static GameObject TerraformationScreen()
        {
            return WorldPrefabs.Building("ScreenTerraStage", new Vector3(1, 1.5f, 0.2f), (root, model) =>
            {
                GameObject canvas = Ui.Canvas("ScreenTerraStageCanvas", model);
                ScreenTerraStage screen = canvas.AddComponent<ScreenTerraStage>();
                screen.updateInterval = 1;
                screen.evolutionContainer = Ui.Node("Evolution", canvas);
                screen.currentStageImage = Ui.Image("CurrentStageImage", screen.evolutionContainer);
                screen.currentStageName = Ui.Text("CurrentStage", screen.evolutionContainer);
                screen.nextStageImage = Ui.Image("NextStageImage", screen.evolutionContainer);
                screen.nextStageName = Ui.Text("NextStage", screen.evolutionContainer);
                screen.percentageProcess = Ui.Text("StageProgress", screen.evolutionContainer);
                screen.doneContainer = Ui.Node("Done", canvas, false);
                BuildingPrefabs.Deconstructible(root, model);
            });
        }
    }
}
