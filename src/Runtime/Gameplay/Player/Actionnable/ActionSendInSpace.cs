/*
 * Launches what stands on a launch location. IgniteRocket and SendRocket both find objects whose
 * position coincides with locationGameObject through a physics box overlap. The first ignites a
 * MachineRocket found there. The second resets the matching WorldObject, sends its group through
 * MeteoHandler and feeds any world unit multipliers. OnAction itself only hands over to the parent
 * ConstructibleProxy's SendInSpace, and a launch prompt is shown while hovered.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    public class ActionSendInSpace : Actionnable
    {
        public GameObject locationGameObject;

        public void IgniteRocket()
        {
            // The box's half extents are the location's local scale times 100.
            Collider[] overlaps = Physics.OverlapBox(locationGameObject.transform.position, locationGameObject.transform.localScale * 100f);

            // Get the WorldObject at the position
            foreach (var col in overlaps)
            {
                GameObject gameObject = col.gameObject;
                // A collider counts only when its object sits at the location within a very small
                // squared distance. The first such object carrying a MachineRocket is ignited and
                // the search stops.
                if (math.distancesq(gameObject.transform.position, locationGameObject.transform.position) < 1.1920929e-07f)
                {
                    MachineRocket rocket = gameObject.GetComponent<MachineRocket>();
                    if (rocket != null)
                    {
                        rocket.Ignite(true);
                        Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerCameraShake().SetShaking(true, 0.06f, 0.0035f);
                        return;
                    }
                }
            }
        }

        public bool SendRocket()
        {
            // Takes the world object registered at the location. The colliders below then confirm
            // it is actually present there through WorldObjectAssociated.
            WorldObject worldObjectToSend = WorldObjectsHandler.Instance.GetWorldObjectAtPosition(locationGameObject.transform.position);

            // Get the WorldObject at the position
            Collider[] overlaps = Physics.OverlapBox(locationGameObject.transform.position, locationGameObject.transform.localScale * 100f);

            foreach (var col in overlaps)
            {
                GameObject gameObject = col.gameObject;
                if (math.distancesq(gameObject.transform.position, locationGameObject.transform.position) < 1.1920929e-07f && gameObject.GetComponent<WorldObjectAssociated>() != null)
                {
                    // This is a reference comparison, so another object of the same group at the
                    // same spot does not match.
                    if(gameObject.GetComponent<WorldObjectAssociated>().GetWorldObject() == worldObjectToSend)
                    {
                        // Reset rotation
                        worldObjectToSend.ResetPositionAndRotation();
                        base.OnAction();

                        // Spawn a prefab to give to the rocket
                        Managers.GetManager<MeteoHandler>().SendSomethingInSpace(worldObjectToSend.GetGroup(), transform.position);

                        // Check if holds an unit belts
                        HandleRocketMultiplier(worldObjectToSend);

                        return true;
                    }
                }
            }
            // Returns false when nothing at the location matches, leaving the world untouched.
            return false;
        }

        public void DisplayNothingToSend()
        {
            _hudHandler.DisplayCursorText("UI_nothing_to_launch_in_space",2);
        }

        public override void OnAction()
        {
            if (locationGameObject == null)
            {
                // Destroy this component
                Destroy(this);
            }

            ConstructibleProxy item = GetComponentInParent<ConstructibleProxy>();
            item.SendInSpace();
        }

        public override void OnHover()
        {
            if(!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText("UI_launch_in_space");
            }
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Launch", true);
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            OnDestroy();
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            _hudHandler.CleanCursorTextIfCode("UI_launch_in_space");
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Launch", false);
            }
        }

        /// <summary>
        /// For each world unit type whose multiplier in the rocket's group is nonzero, the rocket
        /// is added to that unit type's global multiplier object. Unit types without an entry in
        /// spaceGlobalMultipliersGroupIds, or whose group id is not found, are skipped. The cast
        /// throws if the group is not a GroupItem.
        /// </summary>
        private void HandleRocketMultiplier(WorldObject worldObjectToSend)
        {
            foreach (WorldUnit worldUnit in Managers.GetManager<WorldUnitsHandler>().GetAllWorldUnits())
            {
                DataConfig.WorldUnitType worldUnitType = worldUnit.GetUnitType();
                if (((GroupItem)worldObjectToSend.GetGroup()).GetGroupUnitMultiplier(worldUnitType) != 0f)
                {
                    List<WorldObject> worldObjects = WorldObjectsHandler.Instance.GetConstructedWorldObjects();
                    WorldObject globalMultiplierWorldObject = null;
                    if(GameConfig.spaceGlobalMultipliersGroupIds.ContainsKey(worldUnitType))
                    {
                        Group globalMultiplierGroup = GroupsHandler.GetGroupViaId(GameConfig.spaceGlobalMultipliersGroupIds[worldUnitType]);
                        if (globalMultiplierGroup != null)
                        {
                            foreach (WorldObject worldObject in worldObjects)
                            {
                                if (worldObject.GetGroup() == globalMultiplierGroup)
                                {
                                    globalMultiplierWorldObject = worldObject;
                                    break;
                                }
                            }
                            // The multiplier object is created once at spaceLocation and found
                            // among the constructed objects on later launches.
                            if (globalMultiplierWorldObject == null)
                            {
                                globalMultiplierWorldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(globalMultiplierGroup);
                                globalMultiplierWorldObject.SetPositionAndRotation(GameConfig.spaceLocation, Quaternion.identity);
                                WorldObjectsHandler.Instance.InstantiateWorldObject(globalMultiplierWorldObject);
                            }
                            // The unit's values are force-reset in the callback whether or not the
                            // item was added.
                            InventoriesHandler.Instance.AddItemToInventory(worldObjectToSend, globalMultiplierWorldObject.GetLinkedInventoryId(), (bool success) =>
                            {
                                Managers.GetManager<WorldUnitsHandler>().GetUnit(worldUnitType).ForceResetValues();
                            });
                        }
                    }
                }
            }
        }
    }
}
