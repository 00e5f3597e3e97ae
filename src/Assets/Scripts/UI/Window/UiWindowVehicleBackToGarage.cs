/*
 * Lets the player pick any vehicle in the scene and have it moved to a garage's spawn point.
 * SetSpawnPositionAndGarage stores the target transform and the garage, then builds the list.
 * While the VehicleBackToGarage component on the garage or one of its parents reports a cooldown,
 * a waiting screen replaces the list and a coroutine shows the remaining seconds once per second,
 * rebuilding the list when the cooldown ends. A clicked entry's index maps straight into the
 * cached vehicle array.
 */
using System.Collections;
using System.Collections.Generic;
using EVP;
using SpaceCraft;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class UiWindowVehicleBackToGarage : UiWindow
    {
        public UiClickList uiClickList;
        public GameObject waitingScreen;
        public TMP_Text timerText;
        /// <summary>
        /// Snapshot taken when the list is built; element i is the vehicle behind list entry i.
        /// </summary>
        private VehicleController[] _vehicles;
        private Transform _spawnPosition;
        private GameObject _garage;
        /// <summary>
        /// Must be called before the window is used: the list build dereferences the garage at
        /// once, and a click uses both stored values.
        /// </summary>
        public void SetSpawnPositionAndGarage(Transform spawnPosition, GameObject garage)
        {
            _spawnPosition = spawnPosition;
            _garage = garage;
            UpdateVehiclesList();
        }
        
        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.VehicleBackToGarage;
            return _uiIdentifier;
        }
        public override void OnOpen()
        {
            base.OnOpen();
            
        }
        private void UpdateVehiclesList()
        {
            bool vehicleIsCoolingDown = _garage.GetComponentInParent<VehicleBackToGarage>().GetIsCoolingDown();
            waitingScreen.SetActive(vehicleIsCoolingDown);
            uiClickList.ClearList();
            // Stops any running countdown so that rebuilding the list never leaves two countdown
            // coroutines running.
            StopAllCoroutines();

            if (!vehicleIsCoolingDown)
            {
                
                // The search order is unspecified, but labels and clicks both use this one array,
                // so indices stay consistent.
                _vehicles = FindObjectsByType<VehicleController>(FindObjectsSortMode.None);
                List<string> labelsTexts = new List<string>();
                foreach (VehicleController vehicle in _vehicles)
                {
                    labelsTexts.Add(GetLabelViaPosition(vehicle.transform.position));
                }
                uiClickList.SetValues(labelsTexts, OnClickList);
                return;
            }
            StartCoroutine(UpdateCooldown());
        }
        private void OnClickList(int indexOfElement)
        {
            // Moves the vehicle to the spawn transform's position and rotation, then closes every
            // window.
            _garage.GetComponentInParent<VehicleBackToGarage>().MoveVehicleToPosition(_vehicles[indexOfElement].gameObject, _spawnPosition.position, _spawnPosition.rotation);
            Managers.GetManager<WindowsHandler>().CloseAllWindows();
        }
        private string GetLabelViaPosition(Vector3 position)
        {
            // Each axis is rounded separately, e.g. (12.4, -3.6, 7.8) gives "12 : -4 : 8".
            return Mathf.Round(position.x) + " : " + Mathf.Round(position.y) + " : " + Mathf.Round(position.z);
        }

        public override void OnClose()
        {
            StopAllCoroutines();
            uiClickList.ClearList();
            base.OnClose();
        }

        private IEnumerator UpdateCooldown()
        {
            // A single WaitForSeconds is reused on every loop pass.
            WaitForSeconds wait = new WaitForSeconds(1);
            VehicleBackToGarage vehicleBackToGarage = _garage.GetComponentInParent<VehicleBackToGarage>();
            while (vehicleBackToGarage.GetIsCoolingDown())
            {
                timerText.text = string.Format("{0}s", vehicleBackToGarage.GetCoolDownTime());
                yield return wait;
            }
            // Runs once the cooldown is over and swaps the waiting screen for the vehicle list.
            UpdateVehiclesList();
        }
    }
}
