/*
 * On the server, checks every two seconds whether the parent's growth has reached 100. If it has,
 * the whole inventory content is replaced with one item of the first linked group, then the linked
 * groups are cleared and growth is reset to 0. SetConverterInventory must be called before
 * anything converts.
 */
using System.Collections;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class MachineConvertRecipe : MonoBehaviour
    {
        private Inventory _inventory;
        private GrowthProxy _growthProxy;
        private LinkedGroupsProxy _lgProxy;

        private float _checkEvery = 2f;
        
        private void Start()
        {
            if (NetworkManager.Singleton.IsServer == false)
                return;
            
            _growthProxy = gameObject.GetComponentInParent<GrowthProxy>();
            _lgProxy = gameObject.GetComponentInParent<LinkedGroupsProxy>();
            StartCoroutine(CheckIfFullyGrownCoroutine(_checkEvery));
        }

        public void SetConverterInventory(Inventory inventory)
        {
            _inventory = inventory;
        }
        
        private IEnumerator CheckIfFullyGrownCoroutine(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                CheckIfFullyGrown();
                yield return wait;
            }
        }

        public void CheckIfFullyGrown()
        {
            // Taking the minimum with 100 makes any growth at or above 100 count as complete. The
            // check also needs at least one linked group.
            if (_inventory != null && _lgProxy.GetLinkedGroups().Count > 0 && 
                math.abs(math.min(_growthProxy.GetGrowth(), 100f) - 100) < math.EPSILON)
            {
                var linkedGroup = _lgProxy.GetLinkedGroups()[0];
                var groupItem = (GroupItem) linkedGroup;
                if (linkedGroup != null)
                {
                    InventoriesHandler.Instance.RemoveAndDestroyAllItemsFromInventory(_inventory);
                    InventoriesHandler.Instance.AddItemToInventory(groupItem, _inventory);
                    
                    // Clearing the linked groups and growth stops the next check from converting
                    // again.
                    _lgProxy.SetLinkedGroups(null);
                    _growthProxy.SetGrowth(0, false);
                }
            }
        }
    }
}
