/*
 * Owns the nine world-progress units and keeps them ticking. The constructor creates each unit
 * with its display suffixes. CreateUnits initializes the units from a saved JsonableWorldState in
 * dependency order and fills the list every other method iterates. StartUnitsCompute launches two
 * repeating coroutines: one computes unit values every 0.1 s, the other settles each unit's
 * per-second rate every second. On a client, OnNetworkSpawn fills the list from the constructed
 * units without calling any Init.
 */
using System.Collections;
using System.Collections.Generic;
using static SpaceCraft.DataConfig;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldUnitsHandler : NetworkBehaviour
    {
        private WorldUnitOxygen _unitOxygen;
        private WorldUnitHeat _unitHeat;
        private WorldUnitPressure _unitPressure;
        private WorldUnitEnergy _unitEnergy;
        private WorldUnitTerraformation _unitTerraformation;
        private WorldUnitPlants _unitPlants;
        private WorldUnitInsects _unitInsects;
        private WorldUnitAnimals _unitAnimals;
        private WorldUnitBiomass _unitBiomass;
        
        /// <summary>
        /// Empty until CreateUnits or a client spawn fills it. GetUnit, both coroutines and
        /// AreUnitsInited all read it.
        /// </summary>
        private List<WorldUnit> _allWorldUnits;
        private bool _inited = false;

        public override void OnNetworkSpawn() {
            if (IsServer)
            {
                // On the server the list is whatever CreateUnits put there, so units are flagged
                // dirty only if CreateUnits ran before spawn.
                foreach (WorldUnit unit in _allWorldUnits)
                {
                    unit.SetDirty(true);
                }
            }
            else
            {
                // Clients gather the units into the list without calling any Init on them.
                _allWorldUnits = new()
                        { _unitOxygen, _unitHeat, _unitPressure, _unitEnergy, _unitTerraformation, _unitBiomass, _unitPlants, _unitInsects, _unitAnimals } ;
            }
            Debug.Log("WorldUnitsHandler: Network Spawn!");
            _inited = true;
        }

        public WorldUnitsHandler() {
            // Each list holds one unit's display suffixes, smallest first, and is handed to that
            // unit's constructor.
            List<string> _valueOxygenStrings = new() { "ppq", "ppt", "ppb", "ppm"};
            List<string> _valueHeatStrings = new() { "pK", "nK", "μK", "mK"};
            List<string> _valuePressureStrings = new() { "nPa", "μPa", "mPa", "Pa"};
            List<string> _valueEnergyStrings = new() { "kW"};
            List<string> _valueTerraformationStrings = new() { "Ti", "kTi", "MTi", "GTi", "TTi", "PTi", "ETi", "ZTi", "YTi" };
            List<string> _valuePlantsStrings = new() { "g", "kg", "t", "kt", "mt", "Gt" };
            List<string> _valueInsectsStrings = new() { "g", "kg", "t", "kt", "mt", "Gt" };
            List<string> _valueAnimalsStrings = new() { "g", "kg", "t", "kt", "mt", "Gt" };
            List<string> _valueBiomassStrings = new() { "g", "kg", "t", "kt", "mt", "Gt", "Tt" };
            
            _unitOxygen = new WorldUnitOxygen(_valueOxygenStrings, WorldUnitType.Oxygen);
            _unitHeat = new WorldUnitHeat( _valueHeatStrings, WorldUnitType.Heat);
            _unitPressure = new WorldUnitPressure(_valuePressureStrings, WorldUnitType.Pressure);
            _unitEnergy = new WorldUnitEnergy(_valueEnergyStrings, WorldUnitType.Energy);
            _unitTerraformation = new WorldUnitTerraformation(_valueTerraformationStrings, WorldUnitType.Terraformation);
            _unitPlants = new WorldUnitPlants(_valuePlantsStrings, WorldUnitType.Plants);
            _unitInsects = new WorldUnitInsects(_valueInsectsStrings, WorldUnitType.Insects);
            _unitAnimals = new WorldUnitAnimals(_valueAnimalsStrings, WorldUnitType.Animals);
            _unitBiomass = new WorldUnitBiomass(_valueBiomassStrings, WorldUnitType.Biomass);
            _allWorldUnits = new();
        }

        public void CreateUnits(JsonableWorldState worldState)
        {
            // Energy starts at 0 and is initialized first because oxygen, heat and pressure
            // receive it.
            _unitEnergy.Init(0);
            _unitOxygen.Init(worldState.unitOxygenLevel, _unitEnergy);
            _unitHeat.Init(worldState.unitHeatLevel, _unitEnergy);
            _unitPressure.Init(worldState.unitPressureLevel, _unitEnergy);
            
            _unitPlants.Init(worldState.unitPlantsLevel);
            _unitInsects.Init(worldState.unitInsectsLevel);
            _unitAnimals.Init(worldState.unitAnimalsLevel);
            // Biomass is the sum of its three parts, e.g. plants 3, insects 1, animals 0 gives 4.
            // Those three are initialized first so biomass can take them.
            float biomassLevel = worldState.unitPlantsLevel + worldState.unitInsectsLevel + worldState.unitAnimalsLevel;
            _unitBiomass.Init(biomassLevel, _unitPlants, _unitInsects, _unitAnimals);

            //we do a delayed init.
            //it allows the other units to be fully defined for the terraformation to be properly inited
            float terraformationLevel = worldState.unitOxygenLevel + worldState.unitHeatLevel + worldState.unitPressureLevel + biomassLevel;
            // Continuing the example with oxygen 10, heat 5 and pressure 2, terraformation starts
            // at 10+5+2+4 = 21.
            _unitTerraformation.Init(terraformationLevel, _unitOxygen, _unitHeat, _unitPressure, _unitBiomass);
            
            // Same order as the client list in OnNetworkSpawn. Each type appears once, so GetUnit
            // finds at most one match.
            _allWorldUnits = new()
                        { _unitOxygen, _unitHeat, _unitPressure, _unitEnergy, _unitTerraformation, _unitBiomass, _unitPlants, _unitInsects, _unitAnimals } ;
            
            _inited = true;
        }

        public void CreateAndSetUnits(JsonableWorldState worldState) {
            CreateUnits(worldState);  
        }
        
        public void StartUnitsCompute()
        {
            // Each call starts another pair of endless loops, so this should run once. The loops
            // end only when the coroutines are stopped or the object is deactivated or destroyed.
            StartCoroutine(DefineUnitsLevels(1)); // refresh the value gain per sec once a second
            StartCoroutine(ComputeUnitsTick(0.1f)); // background immediate compute to avoid local changes visually with server loop
        }

        private IEnumerator ComputeUnitsTick(float timeRepeat) {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            GameSettingsHandler gameSettings = Managers.GetManager<GameSettingsHandler>();
            while (true) {
                // The settings manager is looked up again on each tick until found. Until then, no
                // unit is computed, but the loop keeps waiting.
                if (gameSettings == null) {
                    gameSettings = Managers.GetManager<GameSettingsHandler>();
                }

                if (gameSettings != null) {
                    foreach (WorldUnit unit in _allWorldUnits) {
                        // In the prologue, once terraformation reaches the cap, every unit except
                        // energy has its per-second values reset instead of computed.
                        if (GameConfig.IsPrologue && unit != _unitEnergy && _unitTerraformation.GetValue() >= GameConfig.PrologueMaxTerraIndex) {
                            unit.ResetValuesPerSec();
                        }
                        else {
                            // The settings multiplier for this unit's type is passed along with
                            // the 0.1 s step length.
                            unit.Compute(timeRepeat, gameSettings.GetComputedTerraformationMultiplayerFactor(unit.GetUnitType()));
                        }
                    }
                }

                yield return wait;
            }
        }

        public List<WorldUnit> GetAllWorldUnits() {
            return _allWorldUnits;
        }

        private IEnumerator DefineUnitsLevels(float timeRepeat) {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                foreach (WorldUnit unit in _allWorldUnits)
                {
                    // Runs once per second, i.e. once every ten ticks of ComputeUnitsTick.
                    unit.DefineFinalValuePerSec();
                }
                yield return wait;
            }
        }

        public void ForceResetAllValues() {
            // Server only; on clients this does nothing.
            if (IsServer) {
                foreach (WorldUnit unit in _allWorldUnits) {
                    unit.ForceResetValues();
                }
            }
        }

        public bool AreUnitsInited() {
            // Both checks are needed: on a server spawned before CreateUnits, the flag is true
            // while the list is still empty.
            return _inited && _allWorldUnits.Count > 0;
        }

        public bool IsWorldValuesAreBetweenStages(TerraformStage eventStageStart, TerraformStage eventStageStop = null) {
            if (!AreUnitsInited()) { return false; }
            
            // A null stage removes that bound. Start is inclusive and stop exclusive: with start
            // 100 and stop 500, values from 100 up to just under 500 pass. The two stages may
            // track different unit types.
            var startValid = eventStageStart == null || GetUnit(eventStageStart.GetWorldUnitType()).GetValue() >= eventStageStart.GetStageStartValue();
            var stopValid = eventStageStop == null || GetUnit(eventStageStop.GetWorldUnitType()).GetValue() < eventStageStop.GetStageStartValue();
            return startValid && stopValid;
        }

        public WorldUnit GetUnit(WorldUnitType unitId) {
            foreach (WorldUnit unit in _allWorldUnits)
            {
                if (unit.GetUnitType() == unitId) {
                    return unit;
                }
            }
            return null;
        }
        
        public string GetDisplayStringUnitForTerraStage(TerraformStage _terraStage) {
            // Formats the stage's threshold value through the unit matching the stage's type.
            return GetUnit(_terraStage.GetWorldUnitType()).GetDisplayStringForValue(_terraStage.GetStageStartValue(), true, -1);
        }

        public void SetAllWorldUnitsTo(float indexToSet) {
            foreach (WorldUnit unit in _allWorldUnits) {
                unit.SetCurrentTotalValue(indexToSet);
            }

            // Totals are set on every peer, but the follow-up reset runs only on the server.
            ForceResetAllValues();
        }
    }
}
