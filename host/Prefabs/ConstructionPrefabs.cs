using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // What building a base needs: the placing rules a ghost checks (on a surface, not colliding), a room whose wall and
    // floor are panels, the panels' looks by subtype (PanelsResources), the window and glass floor panels built on them,
    // the recycler and a floater.
    public static class ConstructionPrefabs
    {
        /// <summary>
        /// One size is shared by the room's floor and wall, the panel ghost and the panel looks.
        /// They match only while all of them use it.
        /// </summary>
        public const float RoomSize = 4;

        // A building's ghost stands where the player aims on a surface and touches nothing but the ground.
        public static void Placeable(GameObject root, Vector3 size)
        {
            root.AddComponent<ConstraintOnSurfaces>();
            root.AddComponent<ConstraintNotColliding>();
            GameObject detector = new GameObject("CollisionDetector");
            detector.transform.SetParent(root.transform, false);
            detector.AddComponent<HomemadeTag>().homemadeTag = DataConfig.HomemadeTag.ConstructibleCollisionDetector;
            BoxCollider box = detector.AddComponent<BoxCollider>();
            // The box is shrunk to 95% so a ghost flush against a neighbour does not count as
            // colliding, and lifted 0.05 to clear the ground. Its bottom sits at 0.025 × size.y +
            // 0.05, e.g. 0.055 for a 0.2-high room.
            box.size = size * 0.95f;
            box.center = new Vector3(0, size.y / 2 + 0.05f, 0);
        }

        // A building whose screens and buttons stand on its -x side (angle 0: a wall screen's face on z): its ghost turns
        // that side to the player (ConstraintLookAtPlayer turns the ghost's +z to the player, then by its angle).
        public static void FrontToPlayer(GameObject root, float angle = 90)
        {
            // The default angle is 90.
            root.AddComponent<ConstraintLookAtPlayer>().angle = angle;
        }

        // A room on a grid: a floor and a wall, each a panel of its plain subtype (Panel shows the look PanelsResources gives);
        // a room's ghost snaps its left edge (SnapPoint) to the right edge (SnapReceiver) of a room it comes near; a room
        // with a machine in it is not deconstructed.
        public static GameObject Room()
        {
            Vector3 size = new Vector3(RoomSize, 0.2f, RoomSize);
            return WorldPrefabs.Building("Room1", size, (root, model) =>
            {
                root.AddComponent<ConstraintOnGrid>().gridSize = 1;
                // The floor is centred at 0.1, half its 0.2 thickness, so it spans 0 to 0.2.
                AddPanel(root, "Floor", DataConfig.BuildPanelType.Floor, DataConfig.BuildPanelSubType.FloorPlain, new Vector3(0, 0.1f, 0), size);
                // The wall stands on the +x edge (x = 2 for RoomSize 4). It is 3 high and centred
                // at 1.5, so it stands on the ground.
                AddPanel(root, "Wall", DataConfig.BuildPanelType.Wall, DataConfig.BuildPanelSubType.WallPlain, new Vector3(RoomSize / 2, 1.5f, 0), new Vector3(0.2f, 3, RoomSize));
                // The snap point sits at z 1.8 and the receiver at z −2.2. They are 4 apart, which
                // is RoomSize, so rooms snapped point to receiver tile along z. The receiver box
                // is 1 across against the point's 0.2.
                AddSnap(root, "SnapPoint", new Vector3(0, 0.1f, RoomSize / 2 - 0.2f), 0.2f).AddComponent<SnapPoint>().identifiersToSnap = new List<DataConfig.SnapsIdentifier> { DataConfig.SnapsIdentifier.Foundation };
                GameObject receiver = AddSnap(root, "SnapReceiver", new Vector3(0, 0.1f, -RoomSize / 2 - 0.2f), 1);
                receiver.AddComponent<SnapReceiver>().snapReceiverIdentifiers = new List<DataConfig.SnapsIdentifier> { DataConfig.SnapsIdentifier.Foundation };
                // The Anchor sits at the receiver's origin.
                new GameObject("Anchor").transform.SetParent(receiver.transform, false);
                BuildingPrefabs.Deconstructible(root, model);
                // This follows Deconstructible and sets the first ActionDeconstructible under
                // root.
                root.GetComponentInChildren<ActionDeconstructible>().checkInsideBeforeDeconstruction = true;
            });
        }

        // A panel group's ghost: it takes the place of the aimed panel of that type, whose subtype it becomes once placed.
        public static GameObject PanelGhost(string name, DataConfig.BuildPanelType type, DataConfig.BuildPanelSubType subType)
        {
            return Objects.CreatePrefab(name, root =>
            {
                // The same 0.2 × 3 × RoomSize as the Room's wall and the wall looks.
                WorldPrefabs.AddModel(root, new Vector3(0.2f, 3, RoomSize));
                ConstraintSamePanel samePanel = root.AddComponent<ConstraintSamePanel>();
                samePanel.panelType = type;
                samePanel.panelSubType = subType;
            });
        }

        // The looks of the panels by subtype, and the groups whose recipe a panel of that subtype was built from.
        public static void SetPanels(PanelsResources panels, GameAssets assets)
        {
            // These are three parallel lists, indexed alike by subtype. AddPanelLook appends to
            // all three at once, so add looks only through it.
            panels.panelsSubtypes = new List<DataConfig.BuildPanelSubType>();
            panels.panelsGameObjects = new List<GameObject>();
            panels.panelsGroupItems = new List<GroupDataConstructible>();
            // A null group means no recipe is tied to that subtype.
            AddPanelLook(panels, DataConfig.BuildPanelSubType.WallNull, null);
            AddPanelLook(panels, DataConfig.BuildPanelSubType.WallPlain, null);
            AddPanelLook(panels, DataConfig.BuildPanelSubType.WallCorridor, null);
            // The explicit cast throws InvalidCastException if the group is not a
            // GroupDataConstructible.
            AddPanelLook(panels, DataConfig.BuildPanelSubType.WallGlass, (GroupDataConstructible)assets.Groups["WallGlass1"]);
            AddPanelLook(panels, DataConfig.BuildPanelSubType.FloorPlain, null);
            AddPanelLook(panels, DataConfig.BuildPanelSubType.FloorGlass, (GroupDataConstructible)assets.Groups["FloorGlass1"]);
        }

        // The recycler: opened as a container to put an item in; its button (in front, low) turns the item into its
        // recipe's ingredients, dropped on its plate.
        public static GameObject Recycler()
        {
            Vector3 size = new Vector3(1.5f, 1.2f, 1.5f);
            return WorldPrefabs.Building("Recycler1", size, (root, model) =>
            {
                // Turns the -x side, where the button is, to the player.
                FrontToPlayer(root);
                root.AddComponent<InventoryAssociated>();
                root.AddComponent<InventoryAssociatedProxy>();
                model.AddComponent<ActionOpenable>();
                GameObject plate = new GameObject("Plate");
                plate.transform.SetParent(root.transform, false);
                // The plate is at 1.5, and its 0.6-high zone spans 1.2 to 1.8, sitting on the
                // 1.2-high body.
                plate.transform.localPosition = new Vector3(0, 1.5f, 0);
                // Ignore Raycast lets the aim reach the model and button instead of the plate
                // zone.
                plate.layer = LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast);
                BoxCollider plateZone = plate.AddComponent<BoxCollider>();
                plateZone.isTrigger = true;
                plateZone.size = new Vector3(1.5f, 0.6f, 1.5f);
                GameObject button = new GameObject("Button");
                button.transform.SetParent(root.transform, false);
                // The button sits just past the body's -x face at −0.75. Being 0.1 thick, it spans
                // −0.85 to −0.75, and 0 to 0.6 in height.
                button.transform.localPosition = new Vector3(-0.8f, 0.3f, 0);
                button.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.6f, 1.5f);
                ActionRecycle recycle = button.AddComponent<ActionRecycle>();
                recycle.craftSpawn = plateZone;
                recycle.tempCage = WorldPrefabs.AddModel(plate, new Vector3(1.5f, 0.6f, 1.5f));
                BuildingPrefabs.Deconstructible(root, model);
            });
        }

        // A floater: its ghost goes onto water; once built, MachineFloater keeps it on the surface of the water under it
        // (a ray down to the water layer), bobbing a little.
        public static GameObject Floater()
        {
            return WorldPrefabs.Building("Floater1", new Vector3(2, 0.5f, 2), (root, model) =>
            {
                // This works because Building adds ConstraintNotColliding, through Placeable,
                // before it runs parts.
                root.GetComponent<ConstraintNotColliding>().collideWithWater = false;
                MachineFloater floater = root.AddComponent<MachineFloater>();
                floater.amplitude = 0.05f;
                floater.speed = 0.05f;
                floater.updateWaterSurfaceInterval = 1;
                BuildingPrefabs.Deconstructible(root, model);
            });
        }

        private static void AddPanel(GameObject root, string name, DataConfig.BuildPanelType type, DataConfig.BuildPanelSubType subType, Vector3 position, Vector3 size)
        {
            GameObject node = new GameObject(name);
            node.transform.SetParent(root.transform, false);
            node.transform.localPosition = position;
            node.AddComponent<BoxCollider>().size = size;
            Panel panel = node.AddComponent<Panel>();
            panel.panelType = type;
            panel.subPanelType = subType;
        }

        // A small trigger out of the aim's and the collision checks' way (a snap point inside its room's edge).
        private static GameObject AddSnap(GameObject root, string name, Vector3 position, float size)
        {
            GameObject node = new GameObject(name);
            node.transform.SetParent(root.transform, false);
            node.transform.localPosition = position;
            // Ignore Raycast keeps the snap triggers out of the aim.
            node.layer = LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast);
            BoxCollider box = node.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(size, size, size);
            return node;
        }

        private static void AddPanelLook(PanelsResources panels, DataConfig.BuildPanelSubType subType, GroupDataConstructible group)
        {
            panels.panelsSubtypes.Add(subType);
            panels.panelsGameObjects.Add(Objects.CreatePrefab("Panel" + subType, root =>
            {
                // WallNull's look is an empty prefab with no model.
                if (subType != DataConfig.BuildPanelSubType.WallNull)
                {
                    // Only these two subtypes take the floor shape; any other subtype gets the
                    // wall shape.
                    bool floor = subType == DataConfig.BuildPanelSubType.FloorPlain || subType == DataConfig.BuildPanelSubType.FloorGlass;
                    WorldPrefabs.AddModel(root, floor ? new Vector3(RoomSize, 0.2f, RoomSize) : new Vector3(0.2f, 3, RoomSize));
                }
            }));
            panels.panelsGroupItems.Add(group);
        }
    }
}
