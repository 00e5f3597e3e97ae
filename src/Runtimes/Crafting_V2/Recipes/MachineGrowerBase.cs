/*
 * Keeps a MachineGrowerInteractive, if present, informed of whether the grower is growing. Awake
 * pushes the not-growing status once; later calls forward the status only when it actually
 * changes.
 */
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(WorldObjectAssociated))]
    public class MachineGrowerBase : MonoBehaviour
    {
        private MachineGrowerInteractive _machineGrowerInteractive;
        private bool _isGrowingStatus;

        public void Awake()
        {
            _machineGrowerInteractive = GetComponent<MachineGrowerInteractive>();
            SetInteractiveStatus(false, firstInit : true);
        }

        protected void SetInteractiveStatus(bool isGrowing, bool firstInit = false)
        {
            // firstInit bypasses the unchanged-status check so that the initial false is sent.
            if (firstInit == false && isGrowing == _isGrowingStatus)
                return;
            
            if (_machineGrowerInteractive != null)
            {
                _machineGrowerInteractive.SetGrowingStatus(isGrowing);
            }
   
            _isGrowingStatus = isGrowing;
        }
    }
}
