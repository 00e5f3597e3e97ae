/*
 * Links a Unity GameObject to its WorldObject, either directly through SetWorldObject or lazily in
 * GetWorldObject from the WorldObjectFromScene id, creating the record if the handler has none. On
 * the server, setting the link also hands the WorldObject to any energy, grower or
 * destruct-if-full component on the same GameObject. It can also start a loop that copies the
 * transform into the WorldObject every 0.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldObjectAssociated : MonoBehaviour
    {
        private WorldObject _worldObjectAssociated;

        /// <summary>
        /// Mirrors the linked id for the Inspector; written only by SetForInspector.
        /// </summary>
        [SerializeField] private int _worldObjectId;

        /// <summary>
        /// When true, the server copies the transform every 0.2 seconds and one-shot delayed saves
        /// are skipped.
        /// </summary>
        [SerializeField] private bool _continuouslySavePositionAndRotation;


        private void SetForInspector()
        {
            if (_worldObjectAssociated == null)
            {
                _worldObjectId = 0;
            }
            else
            {
                _worldObjectId = _worldObjectAssociated.GetId();
            }
        }

        public void SetWorldObject(WorldObject _worldObject)
        {
            _worldObjectAssociated = _worldObject;

            // Only the server wires components and starts position saving; elsewhere the reference
            // is only stored.
            if (NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer)
            {
                if (GetComponent<RequireEnergy>() != null)
                {
                    GetComponent<RequireEnergy>().SetWorldObjectForEnergy(_worldObjectAssociated);
                }

                if (GetComponent<MachineOutsideGrower>() != null)
                {
                    GetComponent<MachineOutsideGrower>().SetWorldObjectForGrower(_worldObjectAssociated);
                }

                if (GetComponent<MachineDestructInventoryIfFull>() != null)
                {
                    GetComponent<MachineDestructInventoryIfFull>().SetWorldObjectForDestructIfFull(_worldObjectAssociated);
                }

                if (_continuouslySavePositionAndRotation)
                {
                    StartCoroutine(SavePositionAndRotation(0.2f));
                }
            }


        }

        public WorldObject GetWorldObject()
        {
            // Lazy resolution runs only while unlinked and while the handler exists; otherwise the
            // current link, possibly null, is returned.
            if (_worldObjectAssociated == null && WorldObjectsHandler.Instance != null)
            {
                WorldObjectFromScene worldObjectFromScene = GetComponent<WorldObjectFromScene>();
                if (worldObjectFromScene != null)
                {
                    WorldObject worldObject = WorldObjectsHandler.Instance.GetWorldObjectViaId(worldObjectFromScene.GetUniqueId());
                    if (worldObject == null)
                    {
                        worldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupViaId(worldObjectFromScene.GetGroupData().id), worldObjectFromScene.GetUniqueId(), gameObject, false);
                        // The new record takes this transform, so it counts as placed unless the
                        // object sits at the origin.
                        worldObject.SetPositionAndRotation(transform.position, transform.rotation);
                    }
                    else if (worldObject.GetGameObject() == null)
                    {
                        // An existing record with no GameObject adopts this one; a record bound to
                        // another GameObject is still linked here, and WorldObjectFromScene uses
                        // that mismatch to destroy duplicates.
                        worldObject.SetGameObject(gameObject);
                    }

                    SetWorldObject(worldObject);
                }
            }

            return _worldObjectAssociated;
        }

        /// <summary>
        /// Stores one sub-panel type per child Panel in GetComponentsInChildren order, then has
        /// RequireEnergy rebuild its lists and recheck power. Requires a linked WorldObject.
        /// </summary>
        public void RefreshPanelsId()
        {
            List<int> panelsId = new List<int>();
            foreach (Panel panel in GetComponentsInChildren<Panel>())
            {
                int type = (int)panel.GetSubPanelType();
                panelsId.Add(type);
            }
            _worldObjectAssociated.SetPanelsId(panelsId);

            RequireEnergy energy = GetComponent<RequireEnergy>();
            if (energy != null)
            {
                energy.RefreshComponentsLists();
                energy.CheckEnergyStatus();
            }
        }

        /// <summary>
        /// Copies the transform once after _delay seconds; this is skipped when continuous saving
        /// already runs.
        /// </summary>
        public void AutoSavePositionAfterDelay(float _delay)
        {
            if (!_continuouslySavePositionAndRotation)
            {
                Invoke(nameof(AutoSavePosition), _delay);
            }
        }
        private void AutoSavePosition()
        {
            _worldObjectAssociated.SetPositionAndRotation(transform.position, transform.rotation);
        }

        /// <summary>
        /// Runs until the GameObject is destroyed or deactivated, reusing one WaitForSeconds
        /// instance for every wait.
        /// </summary>
        IEnumerator SavePositionAndRotation(float timeRepeat)
        {
            var wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                yield return wait;

                AutoSavePosition();
            }
        }
    }
}
