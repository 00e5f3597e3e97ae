/*
 * Builds and tracks the on-screen tutorial checklist for a planet. StartTutorial fills the grid
 * with one line per step. Once the local player has started, a half-second polling loop reads the
 * player's backpack, equipment and the world, and removes each line whose condition holds. A
 * blue-sky line is added once world units are ready; reaching that stage, or running out of lines,
 * destroys the whole handler. Lines are stored in a dictionary keyed by step kind plus the first
 * group id, and the builder and the poller must use the same keys.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    public class TutorialHandler : MonoBehaviour
    {
        public GameObject informationDisplayerGameObject;
        public GameObject grid;
        public Sprite spriteForText;
        public TerraformStage blueSkyTerraStage;
        public TextMeshProUGUI textFirstStep;
        /// <summary>
        /// Keys are "Create" or "Equip" followed by a group id, or "ReachBlueSky". Entries keep
        /// pointing at lines after those lines are destroyed.
        /// </summary>
        private Dictionary<string, GameObject> informationsGameObjects = new Dictionary<string, GameObject>();
        private ReadOnlyCollection<WorldObject> playerInventoryWorldObjects;
        private ReadOnlyCollection<WorldObject> playerEquipmentWorldObjects;
        private float checkInterval = 0.5f;
        private float startTutoTime;
        /// <summary>
        /// Seconds after StartTutorial during which validations stay silent, so steps already met
        /// at load don't all play the check sound at once.
        /// </summary>
        private float dontPlaySoundUntilTimeHasPassed = 5f;
        private List<TutorialStep> tutorialSteps;
        private PlanetData savedPlanetData;
        /// <summary>
        /// Snapshot of textFirstStep.text taken after each build. When polling sees a different
        /// value, the whole list is rebuilt.
        /// </summary>
        private string lastKnowFirstStepsText;

        public void StartTutorial(PlanetData planetData)
        {
            this.startTutoTime = Time.time;
            GameObjects.DestroyAllChildren(this.grid, false);
            this.tutorialSteps = planetData.GetTutorialSteps();
            this.savedPlanetData = planetData;
            // Trailer builds hide the checklist and never start polling.
            if (GameConfig.IsTrailerBuild)
            {
                base.gameObject.SetActive(false);
                this.textFirstStep.text = "";
                return;
            }
            this.grid.SetActive(false);
            var localizationCraft = Localization.GetLocalizedString("Tutorial_craft");
            var localizationEquip = Localization.GetLocalizedString("Tutorial_equip");
            var localizationConstruct = Localization.GetLocalizedString("Tutorial_construct");
            foreach (TutorialStep tutorialStep in this.tutorialSteps)
            {
                var groupDataTutorial = tutorialStep.GetTutorialStepGroupsData()[0]; // assume the first one is the one craftable
                // Equip steps get an Equip line. Every other step kind gets a Create line, which
                // is the key the poller validates for that step.
                if (tutorialStep.GetTutorialStepType() == DataConfig.TutorialStepType.Equip)
                {
                    this.AddTutorialLine("Equip" + groupDataTutorial.id, groupDataTutorial, $"{localizationEquip}: {Readable.GetGroupName(GroupsHandler.GetGroupViaId(groupDataTutorial.id))}");
                    continue;
                }
                this.AddTutorialLine("Create" + groupDataTutorial.id, groupDataTutorial, $"{localizationCraft}: {Readable.GetGroupName(GroupsHandler.GetGroupViaId(groupDataTutorial.id))}");
            }
            this.lastKnowFirstStepsText = this.textFirstStep.text;

            StopAllCoroutines(); // in case the planet is reentered
            // Polling waits for the local player because the loop reads that player's inventories.
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                StartCoroutine(this.CheckConditions(this.checkInterval));
            });
        }

        private IEnumerator CheckConditions(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            bool textAdded = false;
            while (true)
            {
                yield return wait;
                PlayersManager playersManager = Managers.GetManager<PlayersManager>();

                // This tick is skipped until the world handler, the active player and its backpack
                // inventory all exist.
                if (WorldObjectsHandler.Instance == null || playersManager.GetActivePlayerController() == null || playersManager.GetActivePlayerController().GetPlayerBackpack().GetInventory() == null)
                {
                    continue;
                }

                WorldUnitsHandler worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
                // textAdded keeps the blue-sky line to one per coroutine run.
                if (!textAdded && worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited())
                {
                    string blueUskyTerraStageDisplay = worldUnitsHandler.GetUnit(this.blueSkyTerraStage.GetWorldUnitType()).GetDisplayStringForValue(this.blueSkyTerraStage.GetStageStartValue());
                    this.AddTutorialLine("ReachBlueSky", null, Localization.GetLocalizedString("Tutorial_reachBlueSky") + ": " + blueUskyTerraStageDisplay);
                    textAdded = true;
                }
                this.playerInventoryWorldObjects = playersManager.GetActivePlayerController().GetPlayerBackpack().GetInventory().GetInsideWorldObjects();
                this.playerEquipmentWorldObjects = playersManager.GetActivePlayerController().GetPlayerEquipment().GetInventory().GetInsideWorldObjects();

                foreach (TutorialStep tutorialStep in this.tutorialSteps)
                {
                    List<GroupData> tutorialFitGroups = tutorialStep.GetTutorialStepGroupsData();
                    // Any listed group completes the step, but the line cleared is always the one
                    // keyed by the first group. Break stops at the first matching group.
                    foreach (var groupData in tutorialFitGroups)
                    {
                        if (tutorialStep.GetTutorialStepType() == DataConfig.TutorialStepType.CreateInInventory && this.CheckIfGroupInInventory(groupData))
                        {
                            this.Validate(this.informationsGameObjects["Create" + tutorialFitGroups[0].id]);
                            break;
                        }
                        if (tutorialStep.GetTutorialStepType() == DataConfig.TutorialStepType.Equip && this.CheckIfGroupEquiped(groupData))
                        {
                            this.Validate(this.informationsGameObjects["Equip" + tutorialFitGroups[0].id]);
                            this.Validate(this.informationsGameObjects["Create" + tutorialFitGroups[0].id]);
                            break;
                        }
                        if (tutorialStep.GetTutorialStepType() == DataConfig.TutorialStepType.CreateInWorld && WorldObjectsHandler.Instance.HasObjectInWorldObjects(groupData))
                        {
                            this.Validate(this.informationsGameObjects["Create" + tutorialFitGroups[0].id]);
                            break;
                        }
                        // Panel steps ignore groupData and check the step's door id, so every
                        // group in the list gives the same answer.
                        if (tutorialStep.GetTutorialStepType() == DataConfig.TutorialStepType.CreatePanel && WorldObjectsHandler.Instance.HasConstructedPanel(tutorialStep.GetTutorialStepDoorId()))
                        {
                            this.Validate(this.informationsGameObjects["Create" + tutorialFitGroups[0].id]);
                            break;
                        }
                    }
                }

                // The value must be strictly above the stage's start value; an equal value does
                // not count.
                if (worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited() && worldUnitsHandler.GetUnit(this.blueSkyTerraStage.GetWorldUnitType()).GetValue() > this.blueSkyTerraStage.GetStageStartValue())
                {
                    this.Validate(this.informationsGameObjects["ReachBlueSky"]);
                    Destroy(base.gameObject);
                }

                // Only the first five children are shown. As validated lines are destroyed, later
                // ones move up: with 7 lines, indexes 5 and 6 stay hidden until two earlier lines
                // go.
                const int MAX_SHOWN_GROUPS = 5;
                for (int i = 0; i < this.grid.transform.childCount; i++)
                {
                    this.grid.transform.GetChild(i).gameObject.SetActive(value: i < MAX_SHOWN_GROUPS);
                }

                if (this.lastKnowFirstStepsText != this.textFirstStep.text)
                {
                    this.StartTutorial(this.savedPlanetData);
                }
                this.lastKnowFirstStepsText = this.textFirstStep.text;
                this.grid.SetActive(value: true);

                // Destroy is deferred to the end of the frame, so lines removed during this tick
                // are still counted here. The empty check therefore fires on the following tick.
                if (this.grid.transform.childCount == 0)
                {
                    Destroy(base.gameObject);
                }

            }
        }

        private void Validate(GameObject _gameObject)
        {
            // Example: if the tutorial started at t=10, a line validated at t=14 is removed
            // silently and one validated at t=16 plays the check sound.
            bool tutoHasStartedEnough = Time.time > this.startTutoTime + this.dontPlaySoundUntilTimeHasPassed;
            // Unity's overloaded null check treats an already destroyed line as null, so
            // validating the same line again on later ticks plays no sound.
            if (_gameObject != null && tutoHasStartedEnough)
            {
                Managers.GetManager<GlobalAudioHandler>().PlayCheckTutorial();
            }
            Destroy(_gameObject);
        }

        private bool CheckIfGroupEquiped(GroupData _groupData)
        {
            foreach (WorldObject worldObject in this.playerEquipmentWorldObjects)
            {
                if (worldObject.GetGroup().GetId() == _groupData.id)
                {
                    return true;
                }
            }
            return false;
        }

        private bool CheckIfGroupInInventory(GroupData _groupData)
        {
            foreach (WorldObject worldObject in this.playerInventoryWorldObjects)
            {
                if (worldObject.GetGroup().GetId() == _groupData.id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Instantiates a line under the grid; a null group gives a line with no icon. Reusing an
        /// id overwrites the dictionary entry but leaves the older line in the grid.
        /// </summary>
        public void AddTutorialLine(string id, GroupData _group, string _text)
        {
            GameObject gameObject = Instantiate(this.informationDisplayerGameObject, this.grid.transform);
            gameObject.GetComponent<InformationDisplayer>().SetDisplay(_text, _group != null ? _group.icon : null, DataConfig.UiInformationsType.Tutorial);
            this.informationsGameObjects[id] = gameObject;
        }
    }
}
