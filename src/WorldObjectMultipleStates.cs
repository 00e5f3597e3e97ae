/*
 * Shows one GameObject from states, chosen by the parent SettingProxy setting, and refreshes on
 * every setting change. Without a proxy it does nothing; with one it also removes any
 * ActionGrabable from this GameObject.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldObjectMultipleStates : MonoBehaviour
    {
        public List<GameObject> states;
        private SettingProxy _proxy;

        private void Start()
        {
            _proxy = GetComponentInParent<SettingProxy>();
            if (_proxy == null)
            {
                return;
            }

            _proxy.OnSettingUpdate += (int setSetting) => { UpdateWorldObjectState(); };
            UpdateWorldObjectState();

            ActionGrabable actionGrabable = GetComponent<ActionGrabable>();
            if (actionGrabable != null)
            {
                Destroy(actionGrabable);
            }
        }

        public int GetStateIndex()
        {
            return _proxy.GetSetting();
        }

        public void SetStateIndex(int _stateIndex)
        {
            _proxy.SetSetting(_stateIndex);
        }

        private void UpdateWorldObjectState()
        {
            // Clamped to the last state: with 3 states a setting of 5 shows index 2, while a
            // negative setting leaves every state inactive.
            var selectedGateway = math.min(GetStateIndex(), states.Count - 1);
            foreach (var gate in states)
            {
                gate.SetActive(states.IndexOf(gate) == selectedGateway);
            }
        }
    }
}
