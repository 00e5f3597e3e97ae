/*
 * Builds a rich-text readout of an object's live stats and shows it in the world while the player
 * hovers the object, refreshing it every second. OnHover resets the per-hover flags, draws once
 * and starts the UpdateInfos loop; OnHoverOut and OnDestroy stop that loop and hide the shared
 * displayer. ShowInfos gathers world unit generation, hunger, genetic traits and machine-specific
 * figures into one static StringBuilder and hands it to a TextWorldDisplayer that InitIfNeeded
 * fetches once. On a client that is not the server, the first draw asks the server for the
 * object's details and shows nothing until the callback redraws.
 */
using System.Collections;
using System.Text;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Class that trigger a display of some informations
    /// </summary>
    public class ActionnableShowInfos : Actionnable
    {

        //===============================  VARIABLES =======================
        [Tooltip("If set, the informations will be shown at this location")]
        public GameObject showPosition;
        /// <summary>
        /// Shared by every instance and cleared at the start of each ShowInfos call; the result is
        /// copied out with ToString before it goes to the displayer.
        /// </summary>
        private static StringBuilder _text = new StringBuilder();
        /// <summary>
        /// These statics are filled together the first time InitIfNeeded runs and then reused by
        /// all instances; a null _playerSource is the only trigger for filling them.
        /// </summary>
        private static TextWorldDisplayer _textWorldDisplayer;
        private static WorldUnitsHandler _worldUnitsHandler;
        private static PlayerMainController _playerSource;
        private static GameObject _cameraGameObject;
        /// <summary>
        /// True while a client waits for the server's answer to the details request; every
        /// ShowInfos call returns early until the callback clears it.
        /// </summary>
        private bool _waitingForDetails;
        /// <summary>
        /// Set on each hover and cleared after the first non-empty display, so only the first draw
        /// of a hover passes the refresh flag to the displayer; if the text stays empty it remains
        /// set for the next tick.
        /// </summary>
        private bool _refreshWorldDisplayer;
        /// <summary>
        /// Anchor for the readout, fixed for the length of a hover; Vector3.zero means not chosen
        /// yet, and OnHoverOut resets it to that.
        /// </summary>
        private Vector3 _currentShowPosition;

        //===============================  METHODS =========================



        private void InitIfNeeded()
        {
            if (GameConfig.IsTrailerBuild)
            {
                Destroy(this);
            }
            // Statics are resolved from the active player once; the camera is searched among the
            // player's children, and that camera's GameObject is what ShowTo receives.
            if (_playerSource == null)
            {
                _playerSource = Managers.GetManager<PlayersManager>().GetActivePlayerController();
                _textWorldDisplayer = Managers.GetManager<DisplayersHandler>().GetTextWorldDisplayer();
                _worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
                _cameraGameObject = _playerSource.gameObject.GetComponentInChildren<Camera>().gameObject;
            }
        }

        public override void OnHover()
        {
            base.OnHover();
            // Clearing the wait flag drops any request left from an earlier hover, and setting the
            // refresh flag marks the next draw as the first of this hover.
            _waitingForDetails = false;
            _refreshWorldDisplayer = true;
            // Draws at once with first=true, which on a client sends the details request; the
            // coroutine then redraws every second, the first time 1 s after the hover starts.
            ShowInfos(true);
            StartCoroutine(UpdateInfos(1f));
        }

        public override void OnHoverOut()
        {
            base.OnHoverOut();
            // Ends the UpdateInfos loop; StopAllCoroutines ends every coroutine on this component.
            // Hiding is skipped when InitIfNeeded never ran, since the displayer is then null.
            StopAllCoroutines();

            if (_textWorldDisplayer != null)
            {
                _textWorldDisplayer.Hide();
            }
            _currentShowPosition = Vector3.zero;
        }

        private void OnDestroy()
        {
            // Cleanup only runs if the object is destroyed while hovered; base.OnHoverOut is
            // called directly rather than this class's OnHoverOut.
            if (_hovering)
            {
                StopAllCoroutines();
                if (_textWorldDisplayer != null)
                {
                    _textWorldDisplayer.Hide();
                }
                base.OnHoverOut();
            }
        }

        private IEnumerator UpdateInfos(float timeRepeat)
        {
            // One WaitForSeconds instance is reused across iterations; the loop never ends on its
            // own and runs until StopAllCoroutines in OnHoverOut or OnDestroy.
            var wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                yield return wait;
                ShowInfos(false);
            }
        }

        private void ShowInfos(bool first)
        {
            WorldObjectAssociated worldObjectAssociated = GetComponentInParent<WorldObjectAssociated>();

            // Objects with no NetworkObject above them show nothing, and a call that arrives after
            // the hover has ended, from the callback or the coroutine, is dropped.
            if (GetComponentInParent<NetworkObject>() == null || !_hovering)
            {
                return;
            }

            // Only the first draw on a non-server client whose object has both a
            // WorldObjectAssociated and a WorldObjectAssociatedProxy goes through the server; the
            // request passes whether the object carries an AIAnimalStateController, and the
            // callback clears the wait flag and redraws with first=false. With
            // NetworkManager.Singleton null or on the server, local data is read at once.
            if (first && NetworkManager.Singleton != null && !NetworkManager.Singleton.IsServer && worldObjectAssociated != null
                && GetComponentInParent<WorldObjectAssociatedProxy>() != null)
            {
                _waitingForDetails = true;
                GetComponentInParent<WorldObjectAssociatedProxy>().GetWorldObjectDetails((WorldObject result) =>
                {
                    _waitingForDetails = false;
                    ShowInfos(false);
                }, worldObjectAssociated.GetComponent<AIAnimalStateController>() != null);
                return;
            }

            if (_waitingForDetails)
            {
                return;
            }

            // Without a WorldObjectAssociated, component lookups fall back to the GameObject
            // holding the parent NetworkObject, and the world-object sections are skipped because
            // worldObject is then null.
            GameObject gameObjectToEvaluate = worldObjectAssociated == null ? GetComponentInParent<NetworkObject>().gameObject : worldObjectAssociated.gameObject;
            // InitIfNeeded runs only past the early returns, so the static displayer is set before
            // ShowTo uses it.
            InitIfNeeded();

            WorldObject worldObject = worldObjectAssociated != null ? worldObjectAssociated.GetWorldObject() : null;
            GrowthProxy growthProxy = gameObjectToEvaluate.GetComponent<GrowthProxy>();
            _text.Clear();

            if (worldObject != null)
            {
                if (worldObject.GetEnergy() == 0f)
                {
                    _text.Append(Localization.GetLocalizedString("UI_object_no_energy"));
                    _text.Append("<br>");
                }

                var gameSettingsHandler = Managers.GetManager<GameSettingsHandler>();
                // Each world unit's raw generation is scaled by the game settings factor; with raw
                // 2 and factor 1.5 the line shows "+" and the unit's formatting of 3, then "/s"
                // for every unit but Energy. Units whose scaled value is 0 get no line.
                foreach (WorldUnit worldUnit in _worldUnitsHandler.GetAllWorldUnits())
                {
                    DataConfig.WorldUnitType type = worldUnit.GetUnitType();
                    float valueBrut = worldObject.GetUnitGeneration(type);
                    float value = valueBrut * gameSettingsHandler.GetComputedTerraformationMultiplayerFactor(type);
                    
                    if (value != 0f)
                    {
                        _text.Append(Readable.GetWorldUnitLabel(type) + "  : ");
                        if (value > 0)
                        {
                            _text.Append("+");
                        }
                        _text.Append(worldUnit.GetDisplayStringForValue(value));
                        if (type != DataConfig.WorldUnitType.Energy)
                        {
                            _text.Append(" /s");
                        }
                        // The object's own multiplier for the unit is shown as a percent only when
                        // positive, e.g. 0.25 gives "(25 %)".
                        float multiplier = worldObject.GetUnitMultiplier(type) * 100f;
                        if (multiplier > 0)
                        {
                            _text.Append("  (" + multiplier + " %)");
                        }
                        _text.Append("<br>");
                    }
                }

                // The hunger block needs both non-zero hunger and a linked inventory holding at
                // least one object. Hunger is clamped at 0 and rounded, so -3.4 shows 0 and 41.6
                // shows 42.
                if (worldObject.GetHunger() != 0f)
                {
                    Inventory inventory = InventoriesHandler.Instance.GetInventoryById((worldObject.GetLinkedInventoryId()));
                    if (inventory != null && inventory.GetInsideWorldObjects().Count > 0)
                    {
                        _text.Append(Localization.GetLocalizedString("UI_hunger"));
                        _text.Append(" : ");
                        _text.Append(Mathf.RoundToInt(math.max(0f, worldObject.GetHunger())));
                        AIAnimalStateController aiAnimalStateController = gameObjectToEvaluate.GetComponent<AIAnimalStateController>();
                        if (aiAnimalStateController != null)
                        {
                            _text.Append(" (-");
                            // Decrease speed is shown with one decimal, e.g. 0.34 gives "0.3";
                            // growth is only added in this block when an AIAnimalStateController
                            // is present.
                            _text.AppendFormat("{0:0.0}", aiAnimalStateController.GetHungerDecreaseSpeed());
                            _text.Append(" /s)");
                            if (growthProxy != null)
                            {
                                _text.Append("<br>");
                                _text.Append(Localization.GetLocalizedString("UI_growth"));
                                _text.Append(" : ");
                                _text.Append(Mathf.RoundToInt(growthProxy.GetGrowth()));
                                _text.Append("%");
                            }
                        }
                        _text.Append("<br>");
                        _text.Append(Localization.GetLocalizedString("MULTIPLIER_Animals"));
                        _text.Append(" : ");
                        // The int cast truncates the Animals multiplier percent: 0.257 gives 25.7,
                        // shown as 25.
                        _text.Append((int)(worldObject.GetUnitMultiplier(DataConfig.WorldUnitType.Animals) * 100f));
                        _text.Append("%");
                        // The line-height tag wraps the whole genetic trait list and is closed
                        // after the loop.
                        _text.Append("<line-height=100%>");

                        // Every trait type except Null is looked up in the object's sequence, and
                        // traits with no entry add no line. Types whose name contains "Color" are
                        // drawn as a colored square from the trait object's RGB; the others show
                        // the trait value.
                        foreach (DataConfig.GeneticTraitType trait in System.Enum.GetValues(typeof(DataConfig.GeneticTraitType)))
                        {
                            if (trait != DataConfig.GeneticTraitType.Null)
                            {
                                WorldObject sequenceValue = GeneticTraitHandler.Instance.GetTraitFromSequence(worldObject, trait);
                                if (sequenceValue != null)
                                {
                                    _text.Append("<br>");
                                    _text.Append(Localization.GetLocalizedString($"GeneticTrait_name_{trait}"));
                                    _text.Append(" : ");

                                    if (trait.ToString().Contains("Color"))
                                    {
                                        _text.Append("<color=#" + ColorUtility.ToHtmlStringRGB(sequenceValue.GetColor()) + ">");
                                        _text.Append("■");
                                        _text.Append("</color>");
                                    }
                                    else
                                    {
                                        _text.Append(sequenceValue.GetGeneticTraitValue());
                                    }
                                }
                            }
                        }
                        
                        _text.Append("</line-height>");
                    }
                }

            }

            // The machine blocks below each test their own component and run whether or not a
            // world object was found, so an object with several of these components gets several
            // blocks and a growth line can repeat. The grower block needs a seed chance above 0,
            // and its growth speed is multiplied by 1000 for display.
            MachineGrower machineGrower = gameObjectToEvaluate.GetComponent<MachineGrower>();
            if (machineGrower != null && growthProxy != null && machineGrower.GetChanceOfGettingSeedsOnHundred() > 0)
            {
                _text.Append(Localization.GetLocalizedString("UI_chance_to_get_seed") + " : " + machineGrower.GetChanceOfGettingSeedsOnHundred() + "%<br>");
                _text.Append(Localization.GetLocalizedString("UI_growth_speed") + " : " + (machineGrower.GetGrowthSpeed() * 1000f) + "<br>");
                _text.Append(Localization.GetLocalizedString("UI_growth") + " : " + Mathf.RoundToInt(growthProxy.GetGrowth()) + "%<br>");
            }

            MachineOutsideGrower machineOutsideGrower = gameObjectToEvaluate.GetComponent<MachineOutsideGrower>();
            if (machineOutsideGrower != null && growthProxy != null)
            {
                _text.Append(Localization.GetLocalizedString("UI_growth") + " : " + Mathf.RoundToInt(growthProxy.GetGrowth()) + "%<br>");
            }

            MachineGrowerIfLinkedGroup machineGrowerIfLinkedGroup = gameObjectToEvaluate.GetComponent<MachineGrowerIfLinkedGroup>();
            if (machineGrowerIfLinkedGroup != null && growthProxy != null)
            {
                _text.Append(Localization.GetLocalizedString("UI_growth") + " : " + Mathf.RoundToInt(growthProxy.GetGrowth()) + "%<br>");
            }

            MachineAutoCrafter machineAutoCrafter = gameObjectToEvaluate.GetComponent<MachineAutoCrafter>();
            if (machineAutoCrafter != null)
            {
                _text.Append(Localization.GetLocalizedString("UI_perimeter") + " : " + machineAutoCrafter.GetRange().ToString() + "m<br>");
            }

            MachineGenerator machineGenerator = gameObjectToEvaluate.GetComponent<MachineGenerator>();
            if (machineGenerator != null)
            {
                _text.Append(Localization.GetLocalizedString("UI_generation_label") + " : " + machineGenerator.GetGenerationSpeed().ToString() + " sec<br>");
            }

            MachineOptimizer machineOptimizer = gameObjectToEvaluate.GetComponent<MachineOptimizer>();
            if (machineOptimizer != null)
            {
                _text.Append(Localization.GetLocalizedString("UI_perimeter") + " : " + machineOptimizer.GetRange().ToString() + "m<br>");
                _text.Append(Localization.GetLocalizedString("UI_optimizer_maxmachines") + " : " + machineOptimizer.GetMaxMachinesPerFuse().ToString() + " " + Localization.GetLocalizedString("GROUP_CATEG_Machines") + "<br>");
            }

            // The trade platform and disintegrator are searched in parents, while the other
            // machines must sit on gameObjectToEvaluate itself. Return time is rounded to two
            // decimals, e.g. 3.14159 shows 3.14 min.
            MachineTradePlatform machineTradePlatform = gameObjectToEvaluate.GetComponentInParent<MachineTradePlatform>();
            if (machineTradePlatform != null)
            {
                _text.Append(Localization.GetLocalizedString("UI_tradeplatform_ReturnTime") + " : " + System.Math.Round(machineTradePlatform.GetTotalReturnTimeOfRocket(), 2) + " min<br>");
            }

            MachineDisintegrator machineDisintegrator = gameObjectToEvaluate.GetComponentInParent<MachineDisintegrator>();
            if (machineDisintegrator != null)
            {
                _text.Append(Localization.GetLocalizedString("UI_disintegrate_BreakTime") + " : " + machineDisintegrator.GetBreakEvery().ToString() + " s<br>");
                _text.Append(Localization.GetLocalizedString("UI_disintegrate_IngredientNumReturned") + " : " + machineDisintegrator.GetNumberIngredientsBack().ToString() + "<br>");
            }


            // The anchor is chosen on the first draw of a hover: showPosition if set, else this
            // object's position. A squared length below 0.1, within about 0.32 units of the
            // origin, counts as unset, so an anchor that close to the origin is picked again on
            // every draw.
            if (_currentShowPosition.sqrMagnitude < 0.1f)
            {
                _currentShowPosition = showPosition != null ? showPosition.transform.position : gameObject.transform.position;
            }

            // Empty text shows nothing and leaves the displayer as it was. When the refresh flag
            // is set, ShowTo receives it and is then called once more without it; the flag is
            // cleared afterward, so later ticks only update the text.
            if (_text.Length > 0)
            {
                _textWorldDisplayer.ShowTo(_text.ToString(), _currentShowPosition, _cameraGameObject, _refreshWorldDisplayer);
                if (_refreshWorldDisplayer)
                {
                    _textWorldDisplayer.ShowTo(_text.ToString(), _currentShowPosition, _cameraGameObject);
                }
                _refreshWorldDisplayer = false;
            }

        }





    }
}
