/*
 * Holds one world unit's running total and rates, and synchronizes them as a network variable that
 * everyone reads and only the server writes. Rates are kept as an increase from positive
 * generation and a decrease from negative generation. DefineFinalValuePerSec sums the two, and
 * Compute advances the total by that rate and picks a display label that steps up every factor of
 * 1000. On the server, SetIncreaseAndDecreaseForWorldObjects rebuilds both rates from constructed
 * world objects, but only when new ones have appeared or ForceResetValues was called. Each change
 * larger than epsilon marks the variable dirty, and the full state is then sent.
 */
using static SpaceCraft.DataConfig;
using System.Collections.Generic;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldUnit : NetworkVariableBase
    {
        protected float _currentTotalValue = 0f;
        protected float _currentValuePerSec = 0f;
        /// <summary>
        /// Sum of positive generations, scaled by the summed multipliers.
        /// </summary>
        protected float _increaseValuePerSec = 0f;
        /// <summary>
        /// Sum of negative generations, so it is zero or negative when filled from world objects.
        /// </summary>
        protected float _decreaseValuePerSec = 0f;

        protected List<string> _unitLabels;
        /// <summary>
        /// Index into _unitLabels for the current total; it is also sent over the network.
        /// </summary>
        protected int _unitLabelIndex = 0;

        protected WorldUnitType _unitType;
        /// <summary>
        /// Passed by ref to HasNewConstructed to tell whether constructed objects were added since
        /// the last rebuild.
        /// </summary>
        float _previousKnowWorldObjectsIndex = 0;

        /// <summary>
        /// Set by ForceResetValues and cleared only after a rebuild completes, so a rebuild that
        /// bails out is retried on the next call.
        /// </summary>
        bool _forceResetValues = false;

        public WorldUnit(List<string> unitLabels, WorldUnitType worldUnitType) : base(NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server)
        {
            _unitLabels = unitLabels;
            _unitType = worldUnitType;
        }

        public virtual void Init(float startingValue)
        {
            _currentTotalValue = startingValue;
            SetDirty(true);
        }

        public void SetCurrentLabelIndex()
        {
            int previousLabelCount = _unitLabelIndex;
            // Each factor of 1000 moves up one label: 2,500,000 gives a log of about 2.13 and
            // index 2, while totals below 1000 stay at index 0.
            _unitLabelIndex = Mathf.Max(0, Mathf.FloorToInt(Mathf.Log(_currentTotalValue, 1000f)));
            if (_unitLabelIndex > _unitLabels.Count - 1)
            {
                _unitLabelIndex = _unitLabels.Count - 1;
            }
            if (previousLabelCount != _unitLabelIndex)
            {
                SetDirty(true);
            }
        }

        public void SetCurrentTotalValue(float value)
        {
            // Changes within epsilon are ignored, so tiny float differences do not mark the
            // variable dirty.
            if (math.abs(value - _currentTotalValue) > math.EPSILON)
            {
                _currentTotalValue = value;
                SetDirty(true);
            }
        }

        public virtual void DefineFinalValuePerSec()
        {
            float previousValuePerSec = _currentValuePerSec;
            _currentValuePerSec = _increaseValuePerSec + _decreaseValuePerSec;
            if (math.abs(previousValuePerSec - _currentValuePerSec) > math.EPSILON)
            {
                SetDirty(true);
            }
        }

        public void ResetValuesPerSec()
        {
            // Marks dirty only when at least one rate was nonzero before clearing.
            if (math.abs(_increaseValuePerSec) > 0 || math.abs(_decreaseValuePerSec) > 0)
            {
                _increaseValuePerSec = 0;
                _decreaseValuePerSec = 0;
                SetDirty(true);
            }
        }

        public void Compute(float callPerSec, float multiplayerFactor)
        {
            float currentTotalValue = _currentTotalValue;
            // Example: 10 per second with callPerSec 0.5 and factor 1 adds 5 to the total.
            _currentTotalValue += _currentValuePerSec * callPerSec * multiplayerFactor;
            if (math.abs(currentTotalValue - _currentTotalValue) > math.EPSILON)
            {
                SetDirty(true);
            }

            SetCurrentLabelIndex();
        }

        public string GetValueString()
        {
            // Label 0 prints the whole number; higher labels divide by 1000^index, e.g. 1234 at
            // index 1 prints 1.23.
            double valueToPrint = _unitLabelIndex < 1 ? _currentTotalValue : _currentTotalValue / System.Math.Pow(1000, _unitLabelIndex);
            return string.Format(_unitLabelIndex < 1 ? "{0:0}" : "{0:0.00}", valueToPrint) + " " + _unitLabels[_unitLabelIndex];
        }
        /// <summary>
        /// labelIndex == -1 => automatic label index
        /// </summary>
        public string GetDisplayStringForValue(float givenValue, bool roundFinalNum = true, int labelIndex = -1)
        {
            // Applies the same scaling as SetCurrentLabelIndex to the given value; an explicit
            // labelIndex bypasses it.
            int labelIndexToUse = labelIndex == -1 ? Mathf.Min(Mathf.Max(0, Mathf.FloorToInt(Mathf.Log(givenValue, 1000f))), _unitLabels.Count - 1) : labelIndex;
            double valueToPrint = labelIndexToUse < 1 ? givenValue : givenValue / System.Math.Pow(1000, labelIndexToUse);

            string roundingStr = roundFinalNum ? "{0:0}" : "{0:0.00}";
            // roundFinalNum only affects values shown under label 0; scaled values always use two
            // decimals.
            return string.Format(labelIndexToUse < 1 ? roundingStr : "{0:0.00}", valueToPrint) + " " + _unitLabels[labelIndexToUse];
        }

        public float GetValue()
        {
            return _currentTotalValue;
        }

        public float GetIncreaseValuePersSec()
        {
            return _increaseValuePerSec;
        }

        public float GetDecreaseValuePersSec()
        {
            return _decreaseValuePerSec;
        }

        public float GetCurrentValuePersSec()
        {
            return _currentValuePerSec;
        }
        public bool IsIncreasing()
        {
            // Example: an increase of 5 and a decrease of -7 compare 5 > 7, so the unit is not
            // increasing.
            return _increaseValuePerSec > math.abs(_decreaseValuePerSec);
        }

        public WorldUnitType GetUnitType()
        {
            return _unitType;
        }

        protected bool SetIncreaseAndDecreaseForWorldObjects()
        {
            // Clients return false at once and keep the rates received from the server.
            if (GetBehaviour().NetworkManager == null || !GetBehaviour().NetworkManager.IsServer)
            {
                return false;
            }

            if (WorldObjectsHandler.Instance.HasNewConstructed(ref _previousKnowWorldObjectsIndex) || _forceResetValues)
            {
                List<WorldObject> wos = WorldObjectsHandler.Instance.GetConstructedWorldObjects();
                // A null list aborts without clearing _forceResetValues.
                if (wos == null)
                    return false;

                float previousIncreaseValuePerSec = _increaseValuePerSec;
                float previousDecreaseValuePerSec = _decreaseValuePerSec;
                _increaseValuePerSec = 0;
                _decreaseValuePerSec = 0;

                float powerMultiplied = 0;

                for (int i = 0; i < wos.Count; i++)
                {
                    WorldObject wo = wos[i];
                    float generation = wo.GetUnitGeneration(_unitType);
                    if (generation > 0)
                    {
                        _increaseValuePerSec += generation;
                    }
                    else if (generation < 0)
                    {
                        _decreaseValuePerSec += generation;
                    }
                    GroupConstructible groupConstructible = wo.GetGroup() as GroupConstructible;
                    // Objects whose group multiplies this unit add their multiplier even when
                    // their own generation is zero.
                    if (groupConstructible != null && groupConstructible.GetWorldUnitMultiplied() == _unitType)
                    {
                        powerMultiplied += wo.GetUnitMultiplier(_unitType);
                    }
                }
                // Multipliers are summed and scale only the increase: generations 2, 3 and -1 with
                // multipliers 0.5 and 1 give 5 × 1.5 = 7.5 and -1. A sum of zero leaves the
                // increase unscaled.
                _increaseValuePerSec *= powerMultiplied == 0 ? 1 : powerMultiplied;

                _forceResetValues = false;

                if (math.abs(previousIncreaseValuePerSec - _increaseValuePerSec) > math.EPSILON || math.abs(previousDecreaseValuePerSec - _decreaseValuePerSec) > math.EPSILON)
                {
                    SetDirty(true);
                }
                // Returns true whenever a rebuild ran, even if the rates did not change, which is
                // what lets subclasses refresh the final rate.
                return true;
            }
            return false;
        }

        public void ForceResetValues()
        {
            _forceResetValues = true;
        }

        public override void WriteField(FastBufferWriter writer)
        {
            // Write order must match the read order in ReadField.
            writer.WriteValueSafe(_currentTotalValue);
            writer.WriteValueSafe(_currentValuePerSec);
            writer.WriteValueSafe(_increaseValuePerSec);
            writer.WriteValueSafe(_decreaseValuePerSec);
            writer.WriteValueSafe(_unitLabelIndex);
        }

        public override void ReadField(FastBufferReader reader)
        {
            reader.ReadValueSafe(out _currentTotalValue);
            reader.ReadValueSafe(out _currentValuePerSec);
            reader.ReadValueSafe(out _increaseValuePerSec);
            reader.ReadValueSafe(out _decreaseValuePerSec);
            reader.ReadValueSafe(out _unitLabelIndex);
        }

        public override void ReadDelta(FastBufferReader reader, bool keepDirtyDelta)
        {
            ReadField(reader);
            // keepDirtyDelta marks the variable dirty again after applying the received state.
            if (keepDirtyDelta)
                SetDirty(true);
        }

        public override void WriteDelta(FastBufferWriter writer)
        {
            // Deltas carry the whole state: the same five values as a full write.
            WriteField(writer);
        }

        public override void SetDirty(bool isDirty)
        {
            // Dirty marks are dropped unless a behaviour, a NetworkManager that is not shutting
            // down, and a NetworkObject are all present, so calls made before then or during
            // shutdown mark nothing.
            if (GetBehaviour() != null && GetBehaviour().NetworkManager != null && (!GetBehaviour().NetworkManager.ShutdownInProgress) && GetBehaviour().NetworkObject != null)
            {
                base.SetDirty(isDirty);
            }
        }
    }
}
