using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Grow only if a linked group is present and if the network has energy
    /// </summary>
    public class MachineGrowerIfLinkedGroup : MachineGrowerBase
    {

        [Tooltip("Time to grow, In minutes")]
        public float timeToGrow;

        private bool _hasEnergy = false;
        private float _updateEvery = 2f;
        private float _increaseRate;
        private GrowthProxy _growthProxy;
        private LinkedGroupsProxy _lgProxy;

        // Start is called before the first frame update
        void Start()
        {
            // Percent per tick to reach 100 in timeToGrow minutes. For example, 10 minutes at 2 s
            // per tick is 300 ticks of about 0.333.
            _increaseRate = 100f / ((timeToGrow * 60) / _updateEvery);
            _growthProxy = GetComponentInParent<GrowthProxy>();
            _lgProxy = GetComponentInParent<LinkedGroupsProxy>();
            StartCoroutine(UpdateGrowth(_updateEvery));
        }

        /// <summary>
        /// Fired by the linked group when it has energy
        /// </summary>
        /// <param name="hasEnergy"></param>
        public void SetHasEnergy(bool hasEnergy)
        {
            _hasEnergy = hasEnergy;
        }

        /// <summary>
        /// Grow until percentage is reached
        /// </summary>
        /// <param name="timeRepeat"></param>
        /// <returns></returns>
        IEnumerator UpdateGrowth(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                // Without energy neither growth nor the interactive status changes.
                if (_hasEnergy)
                {
                    if (_growthProxy.GetGrowth() < 100f)
                    {
                        if (_lgProxy.GetLinkedGroups().Count > 0)
                        {
                            // Growth may overshoot 100 by under one step. The next powered tick
                            // sets it back to exactly 100.
                            _growthProxy.SetGrowth(_growthProxy.GetGrowth() + _increaseRate, false);
                            SetInteractiveStatus(true, false);
                        }
                        else
                        {
                            SetInteractiveStatus(false, false);
                        }
                    }
                    else
                    {
                        SetInteractiveStatus(false, false);
                        _growthProxy.SetGrowth(100f, false);
                    }
                }
                yield return wait;
            }
        }
    }

}
