/*
 * Holds the saved state of one world object: its id, group, placement, color, text, linked
 * inventories and panels, growth, setting, genetic trait, hunger and pet time, plus the Unity
 * GameObject bound to it once spawned. Both constructors call SetUnitsGeneration, which seeds
 * per-unit generation rates from a constructible group and sets every multiplier to zero.
 * GetUnitGeneration then scales those rates by the energy level and the multiplier. A zero
 * position means the object is not placed, and ResetPositionAndRotation produces exactly that
 * state. The lock-in-inventory time is compared with Time.time to report lock state and lock
 * progress.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldObject
    {
        private int _id;
        private Group _group;
        private Vector3 _position;
        private Quaternion _rotation;
        private Color _color;
        private string _text;
        /// <summary>
        /// May be null; HasLinkedGroups checks for null before reading Count.
        /// </summary>
        private List<Group> _linkedGroups;

        /// <summary>
        /// Zero or below means no linked inventory, since HasLinkedInventory tests for a value
        /// above 0.
        /// </summary>
        private int _linkedInventoryId;
        /// <summary>
        /// Starts empty so the short constructor leaves a usable list; the long constructor
        /// replaces a null argument with a new list too.
        /// </summary>
        private List<int> _secondaryInventoriesId = new List<int>();
        /// <summary>
        /// Stays null unless passed to the long constructor or set through SetPanelsId.
        /// </summary>
        private List<int> _panelsId;
        private float _growth;

        private GameObject _worldGameObject;
        private int _setting;
        #region Genome

        private DataConfig.GeneticTraitType _geneticTraitType;
        private int _geneticTraitValue;

        #endregion

        /// <summary>
        /// Keys exist only when the group is a GroupConstructible; otherwise both dictionaries stay
        /// empty and every unit lookup returns 0.
        /// </summary>
        private Dictionary<DataConfig.WorldUnitType, float> _unitsGenerations = new Dictionary<DataConfig.WorldUnitType, float>();
        private Dictionary<DataConfig.WorldUnitType, float> _unitsMultiplier = new Dictionary<DataConfig.WorldUnitType, float>();
        private float _energyLevel = 1.0f; // From 0 (no power supply) to 1 (100% power)
        private float _hunger;
        private float _petTime;

        private bool _dontSaveMe;
        /// <summary>
        /// A Time.time value at which the lock takes effect; 0 means no lock is scheduled.
        /// </summary>
        private float _lockInInventoryTime;
        private bool _isFromDb;

        /// <summary>
        /// Growth arrives as an int and is stored as a float; geneticTraitIndex is cast directly to
        /// GeneticTraitType.
        /// </summary>
        public WorldObject(int id, Group group, Vector3 position, Quaternion rotation, Color color, string text, List<Group> linkedGroups, int linkedInventoryId = 0, List<int> secondaryInventoriesId = null, List<int> panelsId = null, int growth = 0, int setting = 0, int geneticTraitIndex = 0, int geneticTraitValue = 0, float hunger = 0)
        {
            _id = id;
            _group = group;
            _position = position;
            _rotation = rotation;
            _color = color;
            _text = text;
            _linkedInventoryId = linkedInventoryId;
            _secondaryInventoriesId = secondaryInventoriesId != null ? secondaryInventoriesId : new List<int>();
            _panelsId = panelsId;
            _growth = growth;
            _linkedGroups = linkedGroups;
            _setting = setting;

            _geneticTraitType = (DataConfig.GeneticTraitType)geneticTraitIndex;
            _geneticTraitValue = geneticTraitValue;

            _hunger = hunger;

            SetUnitsGeneration();
        }

        /// <summary>
        /// Every other field keeps its default: energy 1, an empty secondary inventory list, and
        /// null text, panels and linked groups.
        /// </summary>
        public WorldObject(int id, Group group)
        {
            _id = id;
            _group = group;

            SetUnitsGeneration();
        }

        /// <summary>
        /// Fills all seven unit types at once from the group's rates, so any key present implies
        /// the other six are present too; HasUnitGeneration depends on this.
        /// </summary>
        private void SetUnitsGeneration()
        {
            if (_group != null && _group is GroupConstructible)
            {
                GroupConstructible groupConstructible = (GroupConstructible)_group;
                _unitsGenerations[DataConfig.WorldUnitType.Oxygen] = groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Oxygen);
                _unitsGenerations[DataConfig.WorldUnitType.Pressure] = groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Pressure);
                _unitsGenerations[DataConfig.WorldUnitType.Heat] = groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Heat);
                _unitsGenerations[DataConfig.WorldUnitType.Energy] = groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Energy);
                _unitsGenerations[DataConfig.WorldUnitType.Plants] = groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Plants);
                _unitsGenerations[DataConfig.WorldUnitType.Insects] = groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Insects);
                _unitsGenerations[DataConfig.WorldUnitType.Animals] = groupConstructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Animals);

                // A zero multiplier means no bonus, because GetUnitGeneration treats a near-zero
                // multiplier as 1.
                _unitsMultiplier[DataConfig.WorldUnitType.Oxygen] = 0f;
                _unitsMultiplier[DataConfig.WorldUnitType.Pressure] = 0f;
                _unitsMultiplier[DataConfig.WorldUnitType.Heat] = 0f;
                _unitsMultiplier[DataConfig.WorldUnitType.Energy] = 0f;
                _unitsMultiplier[DataConfig.WorldUnitType.Plants] = 0f;
                _unitsMultiplier[DataConfig.WorldUnitType.Insects] = 0f;
                _unitsMultiplier[DataConfig.WorldUnitType.Animals] = 0f;
            }
        }

        // Getter
        public Group GetGroup()
        {
            return _group;
        }

        public int GetId()
        {
            return _id;
        }

        public Vector3 GetPosition()
        {
            return _position;
        }

        public Quaternion GetRotation()
        {
            return _rotation;
        }

        public Color GetColor()
        {
            return _color;
        }

        public string GetText()
        {
            return _text;
        }

        public List<int> GetPanelsId()
        {
            return _panelsId;
        }

        public float GetGrowth()
        {
            return _growth;
        }

        public bool GetIsPlaced()
        {
            // Placement is encoded as a nonzero position, so an object sitting exactly at the
            // world origin reads as not placed.
            return math.lengthsq(_position) > 0;
        }

        public bool GetDontSaveMe()
        {
            return _dontSaveMe;
        }

        public int GetLinkedInventoryId()
        {
            return _linkedInventoryId;
        }

        public bool HasLinkedInventory()
        {
            return _linkedInventoryId > 0;
        }

        public List<int> GetSecondaryInventoriesId()
        {
            return _secondaryInventoriesId;
        }

        public float GetEnergy()
        {
            return _energyLevel;
        }

        public bool GetIsFromDb()
        {
            return _isFromDb;
        }

        public List<Group> GetLinkedGroups()
        {
            return _linkedGroups;
        }

        public int GetSetting()
        {
            return _setting;
        }

        public int GetGeneticTraitValue()
        {
            return _geneticTraitValue;
        }

        public DataConfig.GeneticTraitType GetGeneticTraitType()
        {
            return _geneticTraitType;
        }

        public float GetHunger()
        {
            return _hunger;
        }
        public float GetPetTime()
        {
            return _petTime;
        }

        public bool HasLinkedGroups()
        {
            return _linkedGroups != null && _linkedGroups.Count > 0;
        }

        public GameObject GetGameObject()
        {
            return _worldGameObject;
        }

        public float GetUnitGeneration(DataConfig.WorldUnitType worldUnitType)
        {
            // Both keys are required; a key added only through SetUnitGeneration still yields 0
            // here.
            if (_unitsGenerations.ContainsKey(worldUnitType) && _unitsMultiplier.ContainsKey(worldUnitType))
            {
                // Rate times energy times multiplier, where a multiplier below 1.192093E-07 counts
                // as 1. Example: rate 2, energy 0.5, multiplier 0 gives 2 × 0.5 × 1 = 1; with
                // multiplier 1.5 it gives 1.5.
                return _unitsGenerations[worldUnitType] * _energyLevel * ((_unitsMultiplier[worldUnitType] < 1.192093E-07F) ? 1f : _unitsMultiplier[worldUnitType]);
            }
            else
            {
                return 0f;
            }
        }

        public float GetUnitMultiplier(DataConfig.WorldUnitType worldUnitType)
        {
            // Returns the raw stored multiplier, including 0, unlike GetUnitGeneration, which
            // substitutes 1 for zero.
            if (!_unitsMultiplier.TryGetValue(worldUnitType, out var multiplier))
            {
                return 0.0f;
            }

            return multiplier;
        }

        public bool GetIsLockedInInventory()
        {
            // True only once a lock time has been set (above 0) and the current time has passed
            // it.
            return Time.time > _lockInInventoryTime && _lockInInventoryTime > 0;
        }

        public float GetLockStage()
        {
            // No lock scheduled gives stage 0.
            if (_lockInInventoryTime < 1.192093E-07F)
            {
                return 0f;
            }

            // Progress toward the lock time over the window timeBeforeLockInInventory. Example:
            // with a window of 10 and the lock at now + 10 the stage is 0; at now + 5 it is 0.5;
            // at the lock time it is 1, and it keeps rising past 1 afterward.
            return 1f - ((_lockInInventoryTime - Time.time) / GameConfig.timeBeforeLockInInventory);
        }

        public bool HasUnitGeneration()
        {
            // Checking Oxygen alone suffices because SetUnitsGeneration always adds all seven keys
            // together.
            if (!_unitsGenerations.ContainsKey(DataConfig.WorldUnitType.Oxygen))
            {
                return false;
            }

            return _unitsGenerations[DataConfig.WorldUnitType.Oxygen] > 0 ||
                _unitsGenerations[DataConfig.WorldUnitType.Pressure] > 0 ||
                _unitsGenerations[DataConfig.WorldUnitType.Heat] > 0 ||
                _unitsGenerations[DataConfig.WorldUnitType.Energy] > 0 ||
                _unitsGenerations[DataConfig.WorldUnitType.Plants] > 0 ||
                _unitsGenerations[DataConfig.WorldUnitType.Insects] > 0 ||
                _unitsGenerations[DataConfig.WorldUnitType.Animals] > 0;
        }

        // Setter
        public void SetPanelsId(List<int> panelsId)
        {
            _panelsId = panelsId;
        }

        public void SetDontSaveMe(bool dontSaveMe)
        {
            _dontSaveMe = dontSaveMe;
        }

        public void SetLinkedInventoryId(int inventoryId)
        {
            _linkedInventoryId = inventoryId;
        }

        public void SetLockInInventoryTime(float lockInInventoryTime)
        {
            _lockInInventoryTime = lockInInventoryTime;
        }

        public void SetColor(Color color)
        {
            _color = color;
        }

        public void SetText(string text)
        {
            _text = text;
        }

        public void SetGrowth(float growth)
        {
            _growth = growth;
        }

        public void SetEnergy(float energyLevel)
        {
            _energyLevel = energyLevel;
        }

        public void SetIsFromDb(bool isFromDb)
        {
            _isFromDb = isFromDb;
        }

        public void SetLinkedGroups(List<Group> groups)
        {
            _linkedGroups = groups;
        }

        public void SetSetting(int setting)
        {
            _setting = setting;
        }

        public void SetGeneticTraitType(DataConfig.GeneticTraitType geneticTraitType)
        {
            _geneticTraitType = geneticTraitType;
        }

        public void SetGeneticTraitValue(int geneticTraitValue)
        {
            _geneticTraitValue = geneticTraitValue;
        }

        public void SetHunger(float hunger)
        {
            _hunger = hunger;
        }

        public void SetPetTime(float time)
        {
            _petTime = time;
        }

        public void SetGameObject(GameObject gameObject)
        {
            _worldGameObject = gameObject;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            _position = position;
            _rotation = rotation;
        }
        public void ResetPositionAndRotation()
        {
            _position = Vector3.zero;
            // Zero position makes GetIsPlaced false; the rotation is set to an all-zero
            // quaternion.
            _rotation = new Quaternion(0f, 0f, 0f, 0f);
        }
        public void SetUnitGeneration(DataConfig.WorldUnitType worldUnitType, float worldUnitGenerationValue)
        {
            // Overrides only the rate and creates the key if it is missing; multipliers are left
            // untouched.
            _unitsGenerations[worldUnitType] = worldUnitGenerationValue;
        }

        public void ResetUnitGeneration(DataConfig.WorldUnitType worldUnitType)
        {
            // Requires the group to be a GroupConstructible; the cast throws InvalidCastException
            // otherwise.
            _unitsGenerations[worldUnitType] = ((GroupConstructible)_group).GetGroupUnitGeneration(worldUnitType);
        }

        public void AddUnitGenerationMultiplier(DataConfig.WorldUnitType worldUnitType, float multiplier)
        {
            // The key must already exist, or the indexer throws KeyNotFoundException. Values
            // accumulate: two calls with 0.5 starting from 0 give 1.0.
            _unitsMultiplier[worldUnitType] += multiplier;
        }

        public void ResetUnitGenerationMultiplier(DataConfig.WorldUnitType worldUnitType)
        {
            // Back to zero, which GetUnitGeneration reads as a neutral multiplier of 1.
            _unitsMultiplier[worldUnitType] = 0f;
        }
    }
}
