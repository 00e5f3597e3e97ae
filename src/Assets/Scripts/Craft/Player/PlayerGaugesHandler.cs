/*
 * Keeps the player's oxygen, thirst and health gauges as networked values, moves them on a fixed
 * timer, and mirrors them onto the owner's HUD gauges. StartGaugesConsumption sets default
 * maximums, reads consumption rates and game settings, then starts GaugesTick. Every 0.2 s that
 * coroutine recomputes the outside oxygen rate from terraformation, underwater state and
 * rebreather, then pushes oxygen, water and health deltas through server RPCs that clamp each
 * value between 0 and its maximum. Drink, Breath and Eat are owner-side entry points that refuse
 * when a gauge is already nearly full. OnNetworkSpawn must run on the owner for the HUD to follow
 * changes.
 */
using Unity.Netcode;
using Unity.Mathematics;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace SpaceCraft
{
    public class PlayerGaugesHandler : NetworkBehaviour
    {
        /// <summary>
        /// Oxygen rate per second while the player can breathe. It is also the outside rate once
        /// terraformation passes noNeedForOxygenStage above water; at 60, each 0.2 s tick adds 12.
        /// </summary>
        [SerializeField] private float _insideOxygenChangeValuePerSec = 60.0f;
        /// <summary>
        /// Underwater oxygen rate, used only after terraformation passes noNeedForOxygenStage. It
        /// is multiplied by the game settings' gauge drain modifier; with a modifier of 1.5 it
        /// becomes -5.4 per second.
        /// </summary>
        [SerializeField] private float _underWaterOxygenChangeValuePerSec = -3.6f;
        public TerraformStage startBreathMoreStage;
        public TerraformStage noNeedForOxygenStage;
        public GroupData oxygenRebreatherGroupData;

        /// <summary>
        /// Only the owner writes this and _playerIsUnderWater, through SetPlayerCanBreathe and
        /// SetPlayerIsUnderWater; all peers may read them. The other network variables use the
        /// default permissions.
        /// </summary>
        private NetworkVariable<bool> _playerCanBreath = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
        private NetworkVariable<bool> _playerIsUnderWater = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
        private float _oxygenChangeValuePerSec;
        private float _healthChangeValuePerSec;
        private float _thirstChangeValuePerSec;
        private float _outsideOxygenChangeValuePerSec;
        /// <summary>
        /// Base maximum for every gauge; oxygen tanks add their group value on top of it.
        /// </summary>
        private readonly float _initialValue = 100.0f;

        private NetworkVariable<float> _oxygenValue = new NetworkVariable<float>();
        private NetworkVariable<float> _oxygenMaxValue = new NetworkVariable<float>();
        private NetworkVariable<float> _healthValue = new NetworkVariable<float>();
        private NetworkVariable<float> _healthMaxValue = new NetworkVariable<float>();
        private NetworkVariable<float> _thirstValue = new NetworkVariable<float>();
        private NetworkVariable<float> _thirstMaxValue = new NetworkVariable<float>();

        private WorldUnitsHandler _worldUnitsHandler;
        private PlayerEffects _playerEffects;
        /// <summary>
        /// True only when the player has a rebreather and the outside oxygen rate is negative;
        /// drives the HUD's decrease label.
        /// </summary>
        private NetworkVariable<bool> _oxygenDecreaseValue = new NetworkVariable<bool>(false);

        /// <summary>
        /// Last outside oxygen rate computed in SetOutsideOxygenChangeValue, shared so the owner's
        /// HUD can show it.
        /// </summary>
        private NetworkVariable<float> _currentOutsideOxygenChangeValuePerSec = new NetworkVariable<float>(0);

        private JsonableGameState _currentGameSettings;

        /// <summary>
        /// True when the outside oxygen rate is zero or positive, meaning oxygen is not being
        /// drained outside.
        /// </summary>
        private NetworkVariable<bool> _oxygenInfinityStatus = new NetworkVariable<bool>(false);

        public override void OnNetworkSpawn()
        {
            // Only the owning client drives the HUD gauges; other instances of this player only
            // hold the networked values.
            if (IsOwner)
            {
                // Each gauge is first set from its current value, then subscribed, so the HUD is
                // right at spawn and after every change.
                PlayerGauge<PlayerGaugeOxygen>.Instance.SetValue(_oxygenValue.Value);
                _oxygenValue.OnValueChanged += (float previous, float current) =>
                {
                    PlayerGauge<PlayerGaugeOxygen>.Instance.SetValue(current);
                };

                PlayerGauge<PlayerGaugeOxygen>.Instance.SetMaxValue(_oxygenMaxValue.Value);
                _oxygenMaxValue.OnValueChanged += (float previous, float current) =>
                {
                    PlayerGauge<PlayerGaugeOxygen>.Instance.SetMaxValue(current);
                };

                PlayerGauge<PlayerGaugeHealth>.Instance.SetValue(_healthValue.Value);
                _healthValue.OnValueChanged += (float previous, float current) =>
                {
                    PlayerGauge<PlayerGaugeHealth>.Instance.SetValue(current);
                };

                PlayerGauge<PlayerGaugeHealth>.Instance.SetMaxValue(_healthMaxValue.Value);
                _healthMaxValue.OnValueChanged += (float previous, float current) =>
                {
                    PlayerGauge<PlayerGaugeHealth>.Instance.SetMaxValue(current);
                };

                PlayerGauge<PlayerGaugeThirst>.Instance.SetValue(_thirstValue.Value);
                _thirstValue.OnValueChanged += (float previous, float current) =>
                {
                    PlayerGauge<PlayerGaugeThirst>.Instance.SetValue(current);
                };

                PlayerGauge<PlayerGaugeThirst>.Instance.SetMaxValue(_thirstMaxValue.Value);
                _thirstMaxValue.OnValueChanged += (float previous, float current) =>
                {
                    PlayerGauge<PlayerGaugeThirst>.Instance.SetMaxValue(current);
                };

                _oxygenDecreaseValue.OnValueChanged += (bool previous, bool current) =>
                {
                    PlayerGauge<PlayerGaugeOxygen>.Instance.SetDecreaseValue(current, Math.Round(_currentOutsideOxygenChangeValuePerSec.Value, 1).ToString() + " /s");
                };
                // Invoking the delegate by hand pushes the current flag and rate to the HUD once,
                // since the handler only fires on later changes. The rate is rounded to one
                // decimal, so -1.234 shows as "-1.2 /s".
                _oxygenDecreaseValue.OnValueChanged(false, _oxygenDecreaseValue.Value);

                _currentOutsideOxygenChangeValuePerSec.OnValueChanged += (float previous, float current) =>
                {
                    PlayerGauge<PlayerGaugeOxygen>.Instance.SetDecreaseValue(_oxygenDecreaseValue.Value, Math.Round(current, 1).ToString() + " /s");
                };
                _currentOutsideOxygenChangeValuePerSec.OnValueChanged(0, _currentOutsideOxygenChangeValuePerSec.Value);

                _oxygenInfinityStatus.OnValueChanged += (bool previous, bool current) =>
                {
                    PlayerGauge<PlayerGaugeOxygen>.Instance.SetInfinityStatus(current);
                };
                _oxygenInfinityStatus.OnValueChanged(false, _oxygenInfinityStatus.Value);
            }
        }

        /// <summary>
        /// Current gauge values are left untouched so loaded values survive; only maximums still at
        /// their zero default are raised to 100.
        /// </summary>
        public void StartGaugesConsumption()
        {
            _oxygenDecreaseValue.Value = false;
            _oxygenInfinityStatus.Value = false;
            // Don't reset actual values, keeping them in case of load

            // Max values
            if (_oxygenMaxValue.Value < Mathf.Epsilon)
            {
                _oxygenMaxValue.Value = _initialValue;
            }
            if (_healthMaxValue.Value < Mathf.Epsilon)
            {
                _healthMaxValue.Value = _initialValue;
            }
            if (_thirstMaxValue.Value < Mathf.Epsilon)
            {
                _thirstMaxValue.Value = _initialValue;
            }

            // Consumptions
            _healthChangeValuePerSec = GaugesConsumptionHandler.GetHealthConsumptionRate();
            _thirstChangeValuePerSec = GaugesConsumptionHandler.GetThirstConsumptionRate();
            _outsideOxygenChangeValuePerSec = GaugesConsumptionHandler.GetOxygenConsumptionRate();

            _playerEffects = GetComponent<PlayerEffects>();

            _currentGameSettings = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings();

            // Oxygen
            _oxygenChangeValuePerSec = _outsideOxygenChangeValuePerSec;

            // StartCoroutine runs GaugesTick up to its first yield before returning, and the flag
            // is set in that first step, so a second call does not start another timer.
            if (!_coroutineHasStarted)
            {
                StartCoroutine(GaugesTick(0.2f));
            }
        }

        /// <summary>
        /// Sets the oxygen maximum from the first oxygen tank found in the equipment inventory.
        /// With a tank whose group value is 50 the maximum becomes 150; with no tank it returns to
        /// 100. A current value above the new maximum is lowered first, so 170 becomes 150.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void UpdateGaugesDependingOnEquipmentServerRpc(int inventoryId)
        {
            // Oxygen
            Inventory equipmentInventory;
            GroupItem groupItem;

            float maxValue;
            equipmentInventory = InventoriesHandler.Instance.GetInventoryById(inventoryId);
            maxValue = _initialValue;
            foreach (WorldObject worldObject in equipmentInventory.GetInsideWorldObjects())
            {
                // The cast assumes every item in the equipment inventory has a GroupItem group.
                groupItem = (GroupItem)worldObject.GetGroup();
                if (groupItem.GetEquipableType() == DataConfig.EquipableType.OxygenTank)
                {
                    maxValue = _initialValue + groupItem.GetGroupValue();
                    break;
                }
            }
            if (_oxygenValue.Value > maxValue)
            {
                _oxygenValue.Value = maxValue;
            }
            _oxygenMaxValue.Value = maxValue;
        }

        public void UpdateGaugesDependingOnEquipment(Inventory equipmentInventory)
        {
            UpdateGaugesDependingOnEquipmentServerRpc(equipmentInventory.GetId());
        }

        [ServerRpc(RequireOwnership = false)]
        private void SetHasRebreatherServerRpc(int inventoryId)
        {
            // Sets the server-side rebreather flag read by SetOutsideOxygenChangeValue, so it only
            // affects the rate where that method runs.
            Inventory equipmentInventory = InventoriesHandler.Instance.GetInventoryById(inventoryId);
            Group rebreatherGroup = GroupsHandler.GetGroupViaId(oxygenRebreatherGroupData.id);
            _playerHaveOxygenRebreather = equipmentInventory.ContainsItems(new List<Group>() { rebreatherGroup });
        }

        public void SetHasRebreather(Inventory equipmentInventory)
        {
            SetHasRebreatherServerRpc(equipmentInventory.GetId());
        }

        private bool _playerHaveOxygenRebreather = false;

        [ServerRpc(RequireOwnership = false)]
        private void AddOxygenServerRpc(float value)
        {
            // Amounts may be negative; AddToCurrentValue keeps the result between 0 and the
            // current maximum.
            _oxygenValue.Value = AddToCurrentValue(_oxygenValue.Value, value, _oxygenMaxValue.Value);
        }

        public void AddOxygen(float value)
        {
            AddOxygenServerRpc(value);
        }

        [ServerRpc(RequireOwnership = false)]
        private void AddWaterServerRpc(float value)
        {
            _thirstValue.Value = AddToCurrentValue(_thirstValue.Value, value, _thirstMaxValue.Value);
        }

        public void AddWater(float value)
        {
            AddWaterServerRpc(value);
        }

        [ServerRpc(RequireOwnership = false)]
        private void AddHealthServerRpc(float value)
        {
            _healthValue.Value = AddToCurrentValue(_healthValue.Value, value, _healthMaxValue.Value);
        }

        public void AddHealth(float value)
        {
            AddHealthServerRpc(value);
        }

        /// <summary>
        /// differencePercent adds that share of the current value before comparing, so "full" fires
        /// early. With 96 out of 100 and 5, 96 + 4.8 = 100.8, which counts as full.
        /// </summary>
        public bool IsFullOxygen(float differencePercent = 0)
        {
            return _oxygenValue.Value + _oxygenValue.Value * differencePercent / 100 >= _oxygenMaxValue.Value;
        }

        public bool IsFullWater(float differencePercent = 0)
        {
            return _thirstValue.Value + _thirstValue.Value * differencePercent / 100 >= _thirstMaxValue.Value;
        }

        public bool IsFullHealth(float differencePercent = 0)
        {
            return _healthValue.Value + _healthValue.Value * differencePercent / 100 >= _healthMaxValue.Value;
        }

        private bool _coroutineHasStarted = false;
        private IEnumerator GaugesTick(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);

            // Loops for the life of the component; ticks are skipped while the object is not
            // spawned.
            while (true)
            {
                _coroutineHasStarted = true;
                if (IsSpawned)
                {
                    // Update calculated outside oxygen changeValuePerSec
                    SetOutsideOxygenChangeValue();

                    // Oxygen
                    _oxygenChangeValuePerSec = _playerCanBreath.Value ? _insideOxygenChangeValuePerSec : _outsideOxygenChangeValuePerSec;

                    if (_playerEffects.GetActiveFirstEffectOfType(DataConfig.EffectOnPlayerType.ReduceOxygenConsumption) != null)
                    {
                        // Halving also halves gains: a +60 inside rate becomes +30.
                        _oxygenChangeValuePerSec = _oxygenChangeValuePerSec / 2;
                    }

                    // Thirst
                    _thirstChangeValuePerSec = _playerEffects.GetActiveFirstEffectOfType(DataConfig.EffectOnPlayerType.ReduceWaterConsumption) != null ? GaugesConsumptionHandler.GetThirstConsumptionRate() / 2 : GaugesConsumptionHandler.GetThirstConsumptionRate();

                    // Rates are per second, so each is scaled by the tick length; a thirst rate of
                    // -0.5 removes 0.1 per 0.2 s tick.
                    AddOxygen(_oxygenChangeValuePerSec * timeRepeat);
                    AddWater(_thirstChangeValuePerSec * timeRepeat);
                    AddHealth(_healthChangeValuePerSec * timeRepeat);
                }
                yield return wait;
            }
        }

        public void SetPlayerCanBreathe(bool _isInside)
        {
            if (IsOwner)
            {
                // The oxygen sound plays only when entering a breathable area with less than a
                // third of the maximum, for example below 33.3 out of 100.
                if (_isInside && _oxygenValue.Value < _oxygenMaxValue.Value / 3)
                {
                    GetComponent<PlayerAudio>().PlayConsumeOxygen();
                }

                _playerCanBreath.Value = _isInside;
            }
        }

        public void SetPlayerIsUnderWater(bool _isUnderWater)
        {
            if (IsOwner)
            {
                _playerIsUnderWater.Value = _isUnderWater;
            }
        }

        public float GetPlayerOxygenValue()
        {
            return _oxygenValue.Value;
        }

        public float GetPlayerThirstValue()
        {
            return _thirstValue.Value;
        }

        public float GetPlayerHealthValue()
        {
            return _healthValue.Value;
        }

        public bool GetPlayerIsDying()
        {
            // Gauges are clamped at zero, so this is true as soon as any one of them is emptied.
            return (GetPlayerOxygenValue() < Mathf.Epsilon || GetPlayerThirstValue() < Mathf.Epsilon || GetPlayerHealthValue() < Mathf.Epsilon);
        }

        public void SetPlayerOxygenValue(float value)
        {
            // Calls on any peer other than the server are ignored without notice.
            if (IsServer)
            {
                _oxygenValue.Value = value;
            }
        }
        public void SetPlayerThirstValue(float value)
        {
            if (IsServer)
            {
                _thirstValue.Value = value;
            }
        }
        public void SetPlayerHealthValue(float value)
        {
            if (IsServer)
            {
                _healthValue.Value = value;
            }
        }

        private void SetOutsideOxygenChangeValue()
        {
            // The manager is looked up lazily and cached; until the terraformation unit exists the
            // method returns early and the previous rates and flags stay as they were.
            if (_worldUnitsHandler == null)
            {
                _worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            }

            if (_worldUnitsHandler == null || !_worldUnitsHandler.AreUnitsInited() || _worldUnitsHandler.GetUnit(DataConfig.WorldUnitType.Terraformation) == null)
            {
                return;
            }

            float normalChangeValue = GaugesConsumptionHandler.GetOxygenConsumptionRate();
            float terraformationValue = _worldUnitsHandler.GetUnit(DataConfig.WorldUnitType.Terraformation).GetValue();

            // Starts from the normal drain and keeps it underwater until terraformation passes
            // noNeedForOxygenStage; above water it keeps it only when there is no rebreather and
            // that stage has not been passed.
            _outsideOxygenChangeValuePerSec = normalChangeValue;
            if (_playerIsUnderWater.Value)
            {
                if (terraformationValue > noNeedForOxygenStage.GetStageStartValue())
                {
                    _outsideOxygenChangeValuePerSec = _underWaterOxygenChangeValuePerSec * _currentGameSettings.GetModifierGaugeDrain();
                }
            }
            else
            {
                if (terraformationValue > noNeedForOxygenStage.GetStageStartValue())
                {
                    _outsideOxygenChangeValuePerSec = _insideOxygenChangeValuePerSec;
                }
                else if (_playerHaveOxygenRebreather)
                {
                    // InverseLerp clamps to 0..1, so below startBreathMoreStage the rebreather
                    // gives the full normal rate. If the stages started at 100 and 300 and
                    // terraformation were 200, percent is 0.5 and the drain is halved; at 300 or
                    // above it would reach zero.
                    float percent = Mathf.InverseLerp(startBreathMoreStage.GetStageStartValue(), noNeedForOxygenStage.GetStageStartValue(), terraformationValue);
                    _outsideOxygenChangeValuePerSec = Mathf.Lerp(normalChangeValue, 0, percent);
                }
            }

            _currentOutsideOxygenChangeValuePerSec.Value = _outsideOxygenChangeValuePerSec;

            // Both flags are derived from the same rate, so the HUD drain label and infinity
            // status change together each tick.
            _oxygenDecreaseValue.Value = _playerHaveOxygenRebreather && _outsideOxygenChangeValuePerSec < 0;
            _oxygenInfinityStatus.Value = _outsideOxygenChangeValuePerSec >= 0;
        }

        [ServerRpc(RequireOwnership = false)]
        private void DrinkServerRpc(int value)
        {
            // Routes through AddWater so the value is clamped the same way as timed consumption;
            // the int amount is widened to float.
            AddWater(value);
        }

        /// <summary>
        /// Returns true only on the owner when water was sent; a nearly full gauge (within 5%)
        /// shows a HUD alert and consumes nothing, so callers can keep the item.
        /// </summary>
        public bool Drink(int value)
        {
            if (IsOwner)
            {
                if (!IsFullWater(5))
                {
                    DrinkServerRpc(value);
                    GetComponent<PlayerMainController>().GetPlayerAudio().PlayConsumeWater();
                    return true;
                }
                else
                {
                    Managers.GetManager<BaseHudHandler>().DisplayCursorText("Alert_already_full", 1.5f);
                    return false;
                }
            }
            return false;
        }

        [ServerRpc(RequireOwnership = false)]
        private void BreathServerRpc(int value)
        {
            AddOxygen(value);
        }

        /// <summary>
        /// Same rules as Drink, applied to oxygen and the oxygen sound.
        /// </summary>
        public bool Breath(int value)
        {
            if (IsOwner)
            {
                if (!IsFullOxygen(5))
                {
                    BreathServerRpc(value);
                    GetComponent<PlayerMainController>().GetPlayerAudio().PlayConsumeOxygen();
                    return true;
                }
                else
                {
                    Managers.GetManager<BaseHudHandler>().DisplayCursorText("Alert_already_full", 1.5f);
                    return false;
                }
            }
            return false;
        }

        [ServerRpc(RequireOwnership = false)]
        private void EatServerRpc(int value)
        {
            AddHealth(value);
        }

        /// <summary>
        /// Same rules as Drink, applied to health and the health sound.
        /// </summary>
        public bool Eat(int value)
        {
            if (IsOwner)
            {
                if (!IsFullHealth(5))
                {
                    EatServerRpc(value);
                    GetComponent<PlayerMainController>().GetPlayerAudio().PlayConsumeHealth();
                    return true;
                }
                else
                {
                    Managers.GetManager<BaseHudHandler>().DisplayCursorText("Alert_already_full", 1.5f);
                    return false;
                }
            }
            return false;
        }

        private float AddToCurrentValue(float value, float increaseValue, float maxValue)
        {
            // Clamps to the range 0..maxValue: 98 + 5 with a maximum of 100 gives 100, and 0.5 - 1
            // gives 0.
            return math.clamp(value + increaseValue, 0f, maxValue);
        }

        /// <summary>
        /// True once GaugesTick has run its first step, which happens inside the first
        /// StartGaugesConsumption call.
        /// </summary>
        public bool HasStarted()
        {
            return _coroutineHasStarted;
        }
    }
}
