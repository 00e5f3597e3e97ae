/*
 * Fills the progression side of the scene from the GameAssets held since construction. AddManagers
 * first sets fields on audio and visuals components that must already sit on the managers object.
 * It then adds an AchievementsHandler and points it at the planet's stages, at extra stages made
 * by Stage, and at fourteen groups looked up by key. Build hangs a popup canvas under the UI root
 * that carries the popups handler, its sound source, the unlockables alert and the prologue
 * handler. The two calls touch different objects, so neither depends on the other having run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The progression's part of the game scene: the achievements manager (its stages and groups), the sounds of the
    // unlock popup and of the tutorial's check; on the HUD the popups (PopupsHandler and its displayer), the
    // new-unlockable alert (AlertUnlockables) and the prologue alert (PrologueHandler).
    public class ProgressHudBuilder
    {
        private readonly GameAssets _assets;

        public ProgressHudBuilder(GameAssets assets)
        {
            _assets = assets;
        }

        public void AddManagers(GameObject managers)
        {
            // GetComponent is used without a null check, so a managers object lacking any of these
            // three components throws when its field is set.
            managers.GetComponent<AudioResourcesHandler>().alertUnlockableUnlocked = Clip("AlertUnlockable");
            managers.GetComponent<GlobalAudioHandler>().checkTutorial = Clip("CheckTutorial");
            VisualsResourcesHandler visuals = managers.GetComponent<VisualsResourcesHandler>();
            // Both lists are filled in the same order, Terraformation with the UnitTerraformation
            // icon and Biomass with UnitBiomass; keep them aligned when adding a unit.
            visuals.unitTypes = new List<DataConfig.WorldUnitType> { DataConfig.WorldUnitType.Terraformation, DataConfig.WorldUnitType.Biomass };
            visuals.unitSprites = new List<Sprite> { GroupAssets.Icon("UnitTerraformation"), GroupAssets.Icon("UnitBiomass") };

            AchievementsHandler achievements = managers.AddComponent<AchievementsHandler>();
            achievements.stageSky = _assets.StageBlueSky;
            // Matches the asset name rather than a terra id. List.Find returns null when no stage
            // is named Clouds, which leaves stageClouds null.
            achievements.stageClouds = _assets.TerraformStages.Find(stage => stage.name == "Clouds");
            achievements.stageRain = _assets.StageRainStart;
            achievements.stageWater = _assets.StageLiquidWater;
            achievements.stageMoss = _assets.StageMoss;
            achievements.stageLakes = Stage("Lakes", DataConfig.WorldUnitType.Terraformation, 20000000);
            achievements.stageHerbs = Stage("Herbs", DataConfig.WorldUnitType.Plants, 100000);
            achievements.stageTrees = Stage("Trees", DataConfig.WorldUnitType.Plants, 10000000);
            achievements.stageInsects = Stage("Insects", DataConfig.WorldUnitType.Insects, 1000);
            achievements.stageAtmosphere = _assets.StageBreathable;
            achievements.stageFish = Stage("Fish", DataConfig.WorldUnitType.Animals, 1000);
            achievements.stageAmphibians = Stage("Amphibians", DataConfig.WorldUnitType.Animals, 100000);
            achievements.stageMammals = Stage("Mammals", DataConfig.WorldUnitType.Animals, 10000000);
            // The start value 10000000000 is 9765625 × 2^10, so it converts to float exactly.
            achievements.stageComplete = Stage("Complete", DataConfig.WorldUnitType.Terraformation, 10000000000);
            achievements.groupPod = _assets.Groups["Room1"];
            achievements.groupLaunchPlatform = _assets.Groups["Launchpad1"];
            achievements.groupTreeSpreader = _assets.Groups["TreeSpreader1"];
            achievements.groupFoodGrower = _assets.Groups["VegetableGrower1"];
            achievements.groupDnamanipulator = _assets.Groups["DNASynthetizer1"];
            achievements.groupFarm = _assets.Groups["ButterflyFarm1"];
            achievements.groupOreExtractor = _assets.Groups["OreExtractor1"];
            achievements.groupDrone = _assets.Groups["Drone1"];
            achievements.groupAutocrafter = _assets.Groups["AutoCrafter1"];
            achievements.groupTradePlatform = _assets.Groups["TradePlatform1"];
            achievements.groupIridium = _assets.Groups["Iridium"];
            achievements.groupAnimalShelter = _assets.Groups["AnimalEnclosure1"];
            achievements.groupPortal = _assets.Groups["PortalGenerator1"];
            achievements.groupDNASequence = _assets.Groups["DNASequence"];
        }

        public void Build(GameObject ui)
        {
            // Every component of this part lives on the one canvas object, so the popups, their
            // alert sound and the prologue share its active state.
            GameObject canvas = Ui.Canvas("CanvasPopups", ui);
            PopupsHandler popups = canvas.AddComponent<PopupsHandler>();
            // The popup node is built hidden, and its icon and text are its children.
            GameObject popup = Ui.Node("Popup", canvas, false);
            popups.popupDisplayer = popup.AddComponent<PopupDisplayer>();
            popups.popupDisplayer.iconContainer = Ui.Image("Icon", popup);
            popups.popupDisplayer.textPlaceholder = Ui.Text("PopupText", popup);
            popups.soundContainerAlert = canvas.AddComponent<AudioSource>();
            popups.newMessageIcon = GroupAssets.Icon("NewMessage");
            popups.tokensIcon = GroupAssets.Icon("Tokens");
            canvas.AddComponent<AlertUnlockables>();

            PrologueHandler prologue = canvas.AddComponent<PrologueHandler>();
            prologue.prologueTerraformStage = _assets.StageBlueSky;
            prologue.alertHud = Ui.Node("PrologueAlert", canvas, false);
            Ui.Text("PrologueText", prologue.alertHud, "The prologue ends here: thank you for playing");
        }

        // A stage that only the achievements look at (it is not one of the planet's terraformation stages).
        private static TerraformStage Stage(string id, DataConfig.WorldUnitType unit, float startValue)
        {
            // Each call makes a fresh in-memory stage. For example, Stage("Fish", Animals, 1000)
            // yields one named and identified Fish with a start value of 1000.
            TerraformStage stage = ScriptableObject.CreateInstance<TerraformStage>();
            stage.name = id;
            Serialized.Set(stage, "id", id);
            Serialized.Set(stage, "unitType", unit);
            // Set's result is returned directly, so Set hands back the object it wrote to.
            return Serialized.Set(stage, "startValue", startValue);
        }

        private static AudioClip Clip(string name)
        {
            // One second of mono audio: 44100 samples at 44100 Hz, not streamed, with no sample
            // data written.
            return AudioClip.Create(name, 44100, 1, 44100, false);
        }
    }
}
