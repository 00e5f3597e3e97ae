/*
 * Builds the vehicle and garage prefabs by adding components to new objects and filling their
 * private serialized fields by name with Serialized.Set. Vehicle wires a single networked object:
 * physics and control on the root, the body model and its collider, a trunk, and an equipment slot
 * that points back to the trunk. It then adds an ActionTakeControl that ties the seat, views, body
 * collider, share data, equipment and PlayerControls actions together. Garage places a screen and
 * a crafter on the pad's -x edge and a spawn marker at its middle. Child is shared by both
 * methods; Part and References serve Vehicle.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using EVP;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The prefabs of vehicles: a vehicle that the player drives (its EVP controller moves its body; acting on the body
    // takes control), with a trunk (its storage, its logistics shown only with a logistics chip) at the back and an
    // equipment slot at the front whose chips change it; and the garage pad, whose screen on its -x side opens the
    // back-to-garage window.
    public static class VehiclePrefabs
    {
        /// <summary>
        /// Sets the model's size and collider size and places the trunk and slot. With z = 4, they
        /// sit at z = -2.2 and 2.2.
        /// </summary>
        private static readonly Vector3 BodySize = new Vector3(2, 2, 4);

        public static GameObject Vehicle(string name, PlayerControls controls)
        {
            return Objects.CreatePrefab(name, root =>
            {
                root.AddComponent<NetworkObject>();
                root.AddComponent<NetworkTransform>();
                root.AddComponent<Rigidbody>().mass = 1000;
                root.AddComponent<VehicleController>();
                root.AddComponent<VehicleAudio>();
                root.AddComponent<UpdateNetworkRigidBodyState>();
                OwnershipSwitcher switcher = root.AddComponent<OwnershipSwitcher>();
                Serialized.Set(switcher, "_toEnableOnOwner", new MonoBehaviour[0]);
                Serialized.Set(switcher, "_toDisableWhenLocked", new GameObject[0]);
                // The WorldObjectAssociated on the root is set to save its position and rotation
                // continuously.
                Serialized.Set(root.AddComponent<WorldObjectAssociated>(), "_continuouslySavePositionAndRotation", true);
                root.AddComponent<InventoryAssociated>();
                root.AddComponent<InventoryAssociatedProxy>();
                VehicleShareData shareData = root.AddComponent<VehicleShareData>();
                // Wheels is an empty child at the root's origin, passed to the share data as a
                // Transform.
                Serialized.Set(shareData, "_wheels", Child(root, "Wheels", Vector3.zero).transform);
                GameObject headlights = Child(root, "Headlights", new Vector3(0, 1, 2));
                headlights.AddComponent<Light>();
                Serialized.Set(shareData, "_lightsGo", new List<GameObject> { headlights });

                GameObject model = WorldPrefabs.AddModel(root, BodySize);
                BoxCollider body = model.AddComponent<BoxCollider>();
                body.size = BodySize;
                // The centre's y is half the height (1), so the collider spans y 0 to 2 above the
                // root.
                body.center = new Vector3(0, BodySize.y / 2, 0);
                // z = -4 / 2 - 0.2 = -2.2, which is 0.2 beyond the body box's back face at -2.
                ActionOpenable trunk = Part(root, "Trunk", -BodySize.z / 2 - 0.2f).AddComponent<ActionOpenable>();
                trunk.hideLogistics = true;
                GameObject equipmentSlot = Part(root, "EquipmentSlot", BodySize.z / 2 + 0.2f);
                // The slot has its own InventoryAssociatedProxy with _secondaryInventoryIndex set
                // to 0, separate from the root's proxy.
                Serialized.Set(equipmentSlot.AddComponent<InventoryAssociatedProxy>(), "_secondaryInventoryIndex", 0);
                equipmentSlot.AddComponent<ActionOpenable>().hideLogistics = true;
                // No categories are listed; only the VehicleEquipment subcategory is authorized in
                // the slot.
                InventoryPrefabs.AuthorizedGroups(equipmentSlot, new List<DataConfig.ItemCategory>(), new List<DataConfig.ItemSubCategory> { DataConfig.ItemSubCategory.VehicleEquipment });
                VehicleEquipment equipment = equipmentSlot.AddComponent<VehicleEquipment>();
                Serialized.Set(equipment, "_storageOpenable", trunk);
                // Reads the private field's type by reflection, and Activator.CreateInstance
                // builds an empty instance of it without the type being named here. If GetField
                // finds no such field, models is null and FieldType throws. The type needs a
                // public parameterless constructor.
                FieldInfo models = typeof(VehicleEquipment).GetField("_equipmentModels", BindingFlags.Instance | BindingFlags.NonPublic);
                Serialized.Set(equipment, "_equipmentModels", Activator.CreateInstance(models.FieldType));

                GameObject seat = Child(root, "Seat", new Vector3(-0.4f, 0.5f, 0.3f));
                seat.AddComponent<LockNetworkPlayerPosition>();
                ActionTakeControl takeControl = model.AddComponent<ActionTakeControl>();
                Serialized.Set(takeControl, "_emoteIndex", 10);
                Serialized.Set(takeControl, "_targetPosition", seat.transform);
                // Only the body collider is listed here; the trunk and slot boxes are not.
                Serialized.Set(takeControl, "_collidersToDisable", new Collider[] { body });
                Serialized.Set(takeControl, "_actionsToDisable", References(controls, "Jump", "OpenConstruction"));
                // Throttle and SwitchView are enabled through this list and are also handed over
                // on their own in the fields below.
                Serialized.Set(takeControl, "_actionsToEnable", References(controls, "Throttle", "Brake", "SwitchView"));
                Serialized.Set(takeControl, "_move", controls.Reference("Move"));
                Serialized.Set(takeControl, "_gamepadThrottle", controls.Reference("Throttle"));
                Serialized.Set(takeControl, "_gamepadBrake", controls.Reference("Brake"));
                Serialized.Set(takeControl, "_resetVehicle", controls.Reference("ResetVehicle"));
                Serialized.Set(takeControl, "_cameraMove", controls.Reference("Look"));
                Serialized.Set(takeControl, "_switchView", controls.Reference("SwitchView"));
                Serialized.Set(takeControl, "_switchLights", controls.Reference("ToggleLight"));
                // The first-person view shares the seat's x, sits 1.1 higher and 0.2 further
                // forward.
                Serialized.Set(takeControl, "_fps", Child(root, "FirstPersonView", new Vector3(-0.4f, 1.6f, 0.5f)).transform);
                Serialized.Set(takeControl, "_toActivateWhenUsing", new GameObject[0]);
                Serialized.Set(takeControl, "_toDesactivateWhenUsing", new GameObject[0]);
                Serialized.Set(takeControl, "_vehicleShareData", shareData);
                Serialized.Set(takeControl, "_vehicleEquipment", equipment);
            });
        }

        // The pad a vehicle is brought back onto (VehicleBackToGarage); GarageScreen on its -x side opens the window, and
        // VehicleCrafter beside it (1.2 m left) crafts vehicles onto the pad's middle and their chips.
        public static GameObject Garage()
        {
            return WorldPrefabs.Building("VehicleGarage1", new Vector3(5, 0.2f, 6), (root, model) =>
            {
                ConstructionPrefabs.FrontToPlayer(root);
                root.AddComponent<VehicleBackToGarage>();
                // The pad is 5 wide in x, so x = -2.7 puts the screen 0.2 beyond its -x edge at
                // -2.5.
                GameObject screen = Child(root, "GarageScreen", new Vector3(-2.7f, 1.2f, 0));
                // These are the same box size and centre that the space platforms' parts use.
                BoxCollider box = screen.AddComponent<BoxCollider>();
                box.size = new Vector3(0.4f, 0.8f, 0.5f);
                box.center = new Vector3(0, 0.4f, 0);
                Serialized.Set(screen.AddComponent<ActionOpenUi>(), "uiType", DataConfig.UiType.VehicleBackToGarage);
                GameObject spawn = WorldPrefabs.AddModel(root, new Vector3(0.3f, 0.3f, 0.3f));
                spawn.name = "VehicleSpawn";
                // y = 0.2 matches the pad's height of 0.2.
                spawn.transform.localPosition = new Vector3(0, 0.2f, 0);
                GameObject crafter = Child(root, "VehicleCrafter", new Vector3(-2.7f, 1.2f, 1.2f));
                BoxCollider crafterBox = crafter.AddComponent<BoxCollider>();
                crafterBox.size = new Vector3(0.4f, 0.8f, 0.5f);
                crafterBox.center = new Vector3(0, 0.4f, 0);
                // As on the launch platform, the crafter is set not to craft while the spawn
                // already holds an object.
                BuildingPrefabs.Crafter(crafter, DataConfig.CraftableIn.CraftVehicleT1, spawn).cantCraftIfSpawnContainsObject = true;
            });
        }

        private static InputActionReference[] References(PlayerControls controls, params string[] actionNames)
        {
            // Each name maps to controls.Reference in order, so the result keeps the order of the
            // arguments; no names gives an empty array.
            return Array.ConvertAll(actionNames, controls.Reference);
        }

        private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
        {
            GameObject child = new GameObject(name);
            // Because the parent is set with worldPositionStays false, the localPosition below is
            // taken relative to the parent.
            child.transform.SetParent(parent.transform, false);
            child.transform.localPosition = localPosition;
            return child;
        }

        // A box the player aims at, sticking out of the body's back or front at eye height.
        private static GameObject Part(GameObject root, string name, float z)
        {
            GameObject part = Child(root, name, new Vector3(0, 1.5f, z));
            BoxCollider box = part.AddComponent<BoxCollider>();
            // Center is left at zero, so the box is centred on the part's point at y 1.5.
            box.size = new Vector3(1, 0.6f, 0.4f);
            return part;
        }
    }
}
