/*
 * Watches the inventory linked to this object and reports whether it is full. The result is sent
 * to the nearest EventDispatcher, and a matching sound can play. Start asks InventoryAssociated
 * for the inventory, which arrives through a callback. The first evaluation then runs silently, a
 * watch is started, and later content changes run the same check again. OnDestroy unsubscribes and
 * stops the watch that was started here.
 */
using System;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Events;

namespace SpaceCraft
{
    public class InventoryEventIfFull : MonoBehaviour
    {
        public AudioSource audioOnFull;
        public AudioSource audioOnNotFull;

        private Inventory _inventory;
        /// <summary>
        /// False until the first evaluation, which keeps the sounds from playing for the state
        /// found at startup.
        /// </summary>
        private bool _hasInited = false;
        /// <summary>
        /// The squared distance of the current dispatcher. A closer trigger replaces it, and a
        /// dispatcher set through SetEventDispatcher is given 0.
        /// </summary>
        private float _dispatcherDistance = float.MaxValue;
        private EventDispatcher _dispatcher;

        private void Start()
        {
            CheckInventory();
        }

        private void CheckInventory()
        {
            // The check uses an InventoryAssociated on this object, but the lookup also searches
            // parent objects.
            if (gameObject != null && GetComponent<InventoryAssociated>() != null)
            {
                GetComponentInParent<InventoryAssociated>().GetInventory((currentInventory) =>
                {
                    // The inventory may arrive after this component has been destroyed, and then
                    // nothing is subscribed.
                    if (this != null && gameObject != null)
                    {
                        _inventory = currentInventory;
                        // The first evaluation runs before subscribing. It sends the current full
                        // state to the dispatcher without sound and marks the component as
                        // initialized.
                        OnInventoryModified(null, false);

                        // The watch started here is stopped in OnDestroy.
                        InventoriesHandler.Instance.BeginInventoryWatch(_inventory);
                        _inventory.inventoryContentModified += OnInventoryModified;
                    }
                });
            }
        }

        private void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            // Full means the item count equals the slot count. For example, 10 items in a size-10
            // inventory is full.
            bool isFull = (_inventory.GetSize() == _inventory.GetInsideWorldObjects().Count);

            // If no _dispatcher found, try to find one
            if (_dispatcher == null)
            {
                // Searches for trigger colliders within 1 unit. Each one goes through
                // OnTriggerEnter, which keeps the nearest dispatcher.
                Collider[] cols = Physics.OverlapSphere(transform.position, 1f);
                foreach (Collider col in cols)
                {
                    if (col.isTrigger)
                    {
                        OnTriggerEnter(col);
                    }
                }
            }

            // Activate _dispacher if it exist
            if (_dispatcher != null)
            {
                // The dispatcher gets the full state on every change, even when that state has not
                // changed.
                _dispatcher.TriggerEvent(isFull);
            }

            // Play sound
            if (_hasInited)
            {
                // Sounds play on each change after initialization. A change that leaves the
                // inventory not full plays the not-full sound again.
                if (isFull && audioOnFull != null)
                {
                    audioOnFull.Play();
                }
                if (!isFull && audioOnNotFull != null)
                {
                    audioOnNotFull.Play();
                }
            }
            _hasInited = true;
        }

        private void OnDestroy()
        {
            if (_inventory != null && InventoriesHandler.Instance != null)
            {
                _inventory.inventoryContentModified -= OnInventoryModified;
                InventoriesHandler.Instance.StopInventoryWatch(_inventory);
            }

        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.TryGetComponent<EventDispatcher>(out EventDispatcher dispatcher))
            {
                // Uses squared distance, which is enough to compare which dispatcher is closer.
                float currentDIstance = math.distancesq(other.transform.position, transform.position);
                if (currentDIstance < _dispatcherDistance)
                {
                    _dispatcherDistance = currentDIstance;
                    _dispatcher = dispatcher;
                }

            }
        }
        public void SetEventDispatcher(EventDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            // A distance of 0 means no dispatcher found later through triggers can replace this
            // one, because the comparison is strictly smaller.
            _dispatcherDistance = 0;
        }

    }
}
