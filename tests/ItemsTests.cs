/*
 * Drives a running game session through simulated input and checks the inventories, world objects
 * and screen text that result. The input is taps of named actions plus clicks, hovers, looks and
 * scrolls through game.Devices. Each test starts its own GameSession, which the using statement
 * disposes. Each one seeds the backpack through the Backpack helper, waits with RunFor so the
 * scene catches up after each step, and ends by asserting that no exception was recorded. Shared
 * helpers build, equip, place objects in front of the player and list the items lying in the
 * world, so every test takes the same path for these steps.
 */
using System.Collections.Generic;
using System.Linq;
using SpaceCraft.Host;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    // Inventories, crafting, building, deconstructing and item infos: the windows as the player uses them.
    public class ItemsTests
    {
        [Fact]
        public void ContainerWindowMovesItemsBothWaysAndTheInventoryKeyOpensTheEquipment()
        {
            using GameSession game = GameSession.Start("j06");
            // The items go in this order, so the backpack holds iron, cobalt, iron and a water
            // bottle before the container exists.
            Inventory backpack = Backpack(game, "Iron", "Cobalt", "Iron", "WaterBottle1");
            // Thirst starts at 50 so that drinking the bottle later shows as a rise above 70.
            game.Player.GetPlayerGaugesHandler().SetPlayerThirstValue(50);
            // RunFor lets the container appear where the player aims before Action opens its
            // window.
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Container1"), InFront(game), Quaternion.identity);
            game.RunFor(3f);

            game.Tap("Action");
            UiWindowContainer window = (UiWindowContainer)Managers.GetManager<WindowsHandler>().GetWindowViaUiId(DataConfig.UiType.Container);
            // The container side is the window's inventory that is not the backpack.
            Inventory container = window.GetOtherInventory(backpack);
            Assert.True(window.gameObject.activeSelf);
            // A left click on a backpack item moves it to the other inventory. The path reaches
            // the first grid cell of that group.
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/Cobalt"));
            game.RunFor(0.1f);
            Assert.Equal(new[] { "Cobalt" }, Ids(container));
            Assert.Contains("InventoryBlock(Clone): item Cobalt", game.Devices.Screen());
            // A right click uses the bottle instead of moving it, which raises thirst.
            Assert.True(game.Devices.RightClick("Grid/WaterBottle1"));
            game.RunFor(0.1f);
            Assert.True(game.Player.GetPlayerGaugesHandler().GetPlayerThirstValue() > 70);
            // MoveAll sends the two remaining irons to the container, and Sort orders its content,
            // giving cobalt, iron, iron.
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Icons/MoveAll"));
            game.RunFor(0.1f);
            Assert.True(game.Devices.Click("Container/InventoryDisplayer(Clone)/Icons/Sort"));
            game.RunFor(0.1f);
            Assert.Empty(backpack.GetInsideWorldObjects());
            Assert.Equal(new[] { "Cobalt", "Iron", "Iron" }, Ids(container));
            // Clicking a container item moves one iron back, so the backpack holds only that iron
            // for the drop below.
            Assert.True(game.Devices.Click("Container/InventoryDisplayer(Clone)/Grid/Iron"));
            game.RunFor(0.1f);

            game.Tap("Escape");
            game.RunFor(0.5f);
            game.Tap("OpenInventory");
            Assert.Contains("window UiWindowEquipment", game.Devices.Screen());
            // The equipment grid draws one cell per slot, so its child count equals the equipment
            // inventory size.
            Assert.Equal(game.Player.GetPlayerEquipment().GetInventory().GetSize(), PlayerDevices.FindUi("UiWindowEquipment/Equipment/InventoryDisplayer(Clone)/Grid").transform.childCount);
            // Hovering the iron shows its block's Drop button, and clicking that button puts the
            // item in the world.
            Assert.True(game.Devices.Hover("Backpack/InventoryDisplayer(Clone)/Grid/Iron"));
            Assert.True(game.Devices.Click("Grid/InventoryBlock(Clone)/Drop"));
            game.RunFor(0.5f);
            Assert.Empty(backpack.GetInsideWorldObjects());
            Assert.Equal(new[] { "Iron" }, InTheWorld());
            // The message joins the recorded exceptions, so a failure shows what was thrown.
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));
        }

        [Fact]
        public void EquipmentRefusesOtherGroupsAndASecondOfAKindAndAShrunkBackpackDropsWhatNoLongerFits()
        {
            using GameSession game = GameSession.Start("j06rules");
            Inventory backpack = Backpack(game, "Backpack1", "OxygenTank1", "OxygenTank1", "Iron");
            Inventory equipment = game.Player.GetPlayerEquipment().GetInventory();
            game.RunFor(3f);
            game.Tap("OpenInventory");

            // Each click tries to equip the item. Iron is refused, the first tank is accepted, the
            // second tank is refused as a second of its kind, and Backpack1 is accepted.
            foreach (string item in new[] { "Iron", "OxygenTank1", "OxygenTank1", "Backpack1" })
            {
                Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/" + item));
                game.RunFor(0.1f);
            }
            Assert.Equal(new[] { "OxygenTank1", "Backpack1" }, Ids(equipment));
            Assert.Equal(new[] { "OxygenTank1", "Iron" }, Ids(backpack));
            // With Backpack1 equipped the backpack has 16 slots, against 12 once it is removed.
            Assert.Equal(16, backpack.GetSize());

            // Thirteen irons on top of the tank and iron left make 15 items, which fit the 16
            // slots.
            Backpack(game, Enumerable.Repeat("Iron", 13).ToArray());
            game.RunFor(0.1f);
            // Unequipping shrinks the backpack to 12. The 15 items plus the returned Backpack1
            // make 16, so 12 stay and 4 land in the world.
            Assert.True(game.Devices.Click("Equipment/InventoryDisplayer(Clone)/Grid/Backpack1"));
            game.RunFor(0.5f);
            Assert.Equal(12, backpack.GetSize());
            Assert.Equal(12, backpack.GetInsideWorldObjects().Count);
            Assert.Equal(4, InTheWorld().Count());
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));
        }

        [Fact]
        public void CraftStationCraftsInTheBackpackOrInTheWorldChainsAndPinsRecipes()
        {
            using GameSession game = GameSession.Start("j09");
            // Two silicons and an iron pay for the crafts below. PinChip1 leaves the backpack when
            // it is equipped, so it is absent from the later checks.
            Inventory backpack = Backpack(game, "Silicon", "Silicon", "Iron", "PinChip1");
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("CraftStation1"), InFront(game), Quaternion.identity);
            Equip(game, "PinChip1");
            // The crafted total is read first, so the end check is relative: plus 2, for the
            // bottle and the flower pot.
            int crafted = CraftManager.GetTotalCraftedObjects();

            game.Tap("Action");
            // Hovering a recipe fills its infos. The bottle's first ingredient is silicon.
            Assert.True(game.Devices.Hover("UiWindowCraft/Grid/WaterBottle1"));
            Assert.Contains("Ingredient0: item Silicon", game.Devices.Screen());
            game.Devices.Press("AccessibilityKey");
            Assert.True(game.Devices.Click("UiWindowCraft/Grid/WaterBottle1"));
            game.Devices.Release("AccessibilityKey");
            // After these three clicks one silicon has become a water bottle, no oxygen tank was
            // crafted and one recipe is pinned, as the assertions below show.
            Assert.True(game.Devices.Click("UiWindowCraft/Grid/OxygenTank1"));
            Assert.True(game.Devices.RightClick("UiWindowCraft/Grid/OxygenCapsule1"));
            game.RunFor(0.1f);
            Assert.Equal(new[] { "Silicon", "Iron", "WaterBottle1" }, Ids(backpack));
            Assert.Contains("window UiWindowCraft", game.Devices.Screen());
            Assert.Equal(1, PlayerDevices.FindUi("PinedRecipes/Grid").transform.childCount);

            // The flower pot uses the remaining silicon and iron. It closes the window and appears
            // in the world rather than in the backpack.
            Assert.True(game.Devices.Click("UiWindowCraft/Grid/FlowerPot1"));
            game.RunFor(0.5f);
            Assert.Equal(new[] { "WaterBottle1" }, Ids(backpack));
            Assert.DoesNotContain("window UiWindowCraft", game.Devices.Screen());
            Assert.Equal(new[] { "FlowerPot1" }, InTheWorld());
            Assert.Equal(crafted + 2, CraftManager.GetTotalCraftedObjects());
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));
        }

        [Fact]
        public void ConstructionWindowBuildsWhereAimedSnapsARoomToARoomAndPanelsChangeTheirSubtype()
        {
            using GameSession game = GameSession.Start("j10");
            // Four irons and a silicon pay for the builds. Two irons are left once the wall and
            // the container are built.
            Inventory backpack = Backpack(game, "MultiBuild", "Iron", "Iron", "Silicon", "Iron", "Iron");
            // The room stands four units ahead, so the wall build aims at one of its panels.
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Room1"), game.Player.transform.position + game.Player.transform.forward * 4, Quaternion.identity);
            Equip(game, "MultiBuild");

            Build(game, "WallGlass1");
            // Single requires exactly one wall panel in the scene, the one the glass build has
            // just changed.
            Panel wall = Object.FindObjectsByType<Panel>(FindObjectsSortMode.None).Single(panel => panel.GetPanelType() == DataConfig.BuildPanelType.Wall);
            Assert.Equal(DataConfig.BuildPanelSubType.WallGlass, wall.GetSubPanelType());
            // The room's world object keeps each panel's subtype as an int: here the plain floor,
            // then the glass wall.
            Assert.Equal(new[] { (int)DataConfig.BuildPanelSubType.FloorPlain, (int)DataConfig.BuildPanelSubType.WallGlass }, wall.GetWorldObjectAssociated().GetWorldObject().GetPanelsId());

            // Looking down aims at the room's floor for the container.
            game.Devices.Look(0, -200);
            Build(game, "Container1");
            Assert.Equal(new[] { "Iron", "Iron" }, Ids(backpack));
            WorldObject container = WorldObjectsHandler.Instance.GetConstructedWorldObjects().Single(wo => wo.GetGroup().GetId() == "Container1");
            Assert.NotNull(container.GetGameObject());
            Assert.True(container.GetPosition().y > game.Player.transform.position.y, "on the room's floor");

            // The player turns toward the room's side, where a second room is built and snaps.
            game.Devices.Look(340, 60);
            Build(game, "Room1");
            Vector3 first = wall.GetWorldObjectAssociated().GetWorldObject().GetPosition();
            WorldObject second = WorldObjectsHandler.Instance.GetConstructedWorldObjects().Last(wo => wo.GetGroup().GetId() == "Room1");
            // Wherever the aim lands, the new room must sit one RoomSize behind the first along z,
            // within 0.01.
            Assert.True(Vector3.Distance(first - new Vector3(0, 0, ConstructionPrefabs.RoomSize), second.GetPosition()) < 0.01f, "snapped at " + second.GetPosition());
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));
        }

        [Fact]
        public void GhostIsNotPlacedOnAnotherBuildingNorOffSurfacesNorAPanelGhostAwayFromAPanel()
        {
            using GameSession game = GameSession.Start("j10rules");
            Inventory backpack = Backpack(game, "MultiBuild", "Iron", "Iron", "Iron", "Iron", "Silicon");
            Equip(game, "MultiBuild");
            // Looking down aims at the ground for the first container.
            game.Devices.Look(0, -200);
            Build(game, "Container1");
            // Aiming at the container just built, the Action opens its window instead of placing a
            // second one.
            Build(game, "Container1");
            Assert.Contains("window UiWindowContainer", game.Devices.Screen());
            game.Tap("Escape");
            // Looking up leaves no surface to aim at, so the ghost stays unplaced until
            // CancelAction removes it.
            game.Devices.Look(0, 400);
            Build(game, "Container1");
            Assert.True(game.Player.GetPlayerBuilder().GetIsGhostExisting());
            game.Tap("CancelAction");
            game.RunFor(0.5f);
            Assert.False(game.Player.GetPlayerBuilder().GetIsGhostExisting());
            // A glass panel ghost with no panel nearby also stays a ghost.
            Build(game, "WallGlass1");

            Assert.True(game.Player.GetPlayerBuilder().GetIsGhostExisting());
            Assert.Single(WorldObjectsHandler.Instance.GetConstructedWorldObjects(), wo => wo.GetGroup().GetId() == "Container1");
            // Only the first container was paid for, two irons out of four.
            Assert.Equal(new[] { "Iron", "Iron", "Silicon" }, Ids(backpack));
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));
        }

        // The building chosen in the construction window, then the action where the player aims.
        private static void Build(GameSession game, string groupId)
        {
            game.RunFor(0.5f);
            game.Tap("OpenConstruction");
            Assert.True(game.Devices.Click("BaseBuilding/Grid/" + groupId));
            game.RunFor(1f);
            game.Tap("Action");
            game.RunFor(0.5f);
        }

        [Fact]
        public void DeconstructModeGivesBackTheRecipeOfABuildingAndOfAGlassPanelJustBuilt()
        {
            using GameSession game = GameSession.Start("j11");
            // The builder and the deconstructor are both equipped. The silicon pays for the glass
            // panel.
            Inventory backpack = Backpack(game, "MultiBuild", "MultiDeconstruct", "Silicon");
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Container1"), InFront(game), Quaternion.identity);
            // The room stands behind the player, so turning around reaches its wall.
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Room1"), game.Player.transform.position - game.Player.transform.forward * 3, Quaternion.identity);
            Equip(game, "MultiBuild");
            Equip(game, "MultiDeconstruct");
            Panel wall = Object.FindObjectsByType<Panel>(FindObjectsSortMode.None).Single(panel => panel.GetPanelType() == DataConfig.BuildPanelType.Wall);

            // After this scroll the hover text offers to deconstruct the container in front.
            game.Devices.Scroll(1);
            game.RunFor(0.5f);
            Assert.Contains("HoverText: Deconstruct Container", game.Devices.Screen());
            game.Tap("Action");
            game.RunFor(2f);
            // This look turns the player toward the room behind.
            game.Devices.Look(1500, 0);
            Build(game, "WallGlass1");
            Assert.Equal(DataConfig.BuildPanelSubType.WallGlass, wall.GetSubPanelType());
            // After this scroll the Action takes the glass panel down, and the wall returns to the
            // plain subtype.
            game.Devices.Scroll(-1);
            game.RunFor(1f);
            game.Tap("Action");
            game.RunFor(1f);

            // The container gives back two irons and the glass panel gives back its silicon.
            Assert.Equal(new[] { "Iron", "Iron", "Silicon" }, Ids(backpack));
            Assert.DoesNotContain(WorldObjectsHandler.Instance.GetConstructedWorldObjects(), wo => wo.GetGroup().GetId() == "Container1");
            Assert.Equal(DataConfig.BuildPanelSubType.WallPlain, wall.GetSubPanelType());
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));
        }

        [Fact]
        public void DeconstructionRefusesAFilledContainerAndDropsWhatAFullBackpackCannotHold()
        {
            using GameSession game = GameSession.Start("j11rules");
            // Eleven cobalts plus the deconstructor make 12. Equipping the tool and adding one
            // more cobalt leaves the 12 slots full.
            Inventory backpack = Backpack(game, Enumerable.Repeat("Cobalt", 11).Append("MultiDeconstruct").ToArray());
            Vector3 behind = game.Player.transform.position - game.Player.transform.forward * 2 + Vector3.up;
            // The callback gets the built container and puts a silicon in its linked inventory, so
            // this container is not empty.
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Container1"), InFront(game), Quaternion.identity, true, false, true, false,
                built => InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId("Silicon"), InventoriesHandler.Instance.GetInventoryById(built.GetComponent<WorldObjectAssociated>().GetWorldObject().GetLinkedInventoryId())));
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Container1"), behind, Quaternion.identity);
            Equip(game, "MultiDeconstruct");
            Backpack(game, "Cobalt");

            game.Devices.Scroll(1);
            game.RunFor(0.5f);
            game.Tap("Action");
            game.RunFor(2f);
            // The filled container in front is refused with this hover text and stays built.
            Assert.Contains("HoverText: Empty it before deconstructing", game.Devices.Screen());
            // The player turns to the empty container behind.
            game.Devices.Look(1500, 0);
            game.RunFor(0.5f);
            game.Tap("Action");
            game.RunFor(2f);

            Assert.Single(WorldObjectsHandler.Instance.GetConstructedWorldObjects(), wo => wo.GetGroup().GetId() == "Container1");
            Assert.Equal(12, backpack.GetInsideWorldObjects().Count);
            // Its two irons do not fit in the full backpack, so both land in the world while the
            // backpack keeps 12 items.
            Assert.Equal(new[] { "Iron", "Iron" }, InTheWorld());
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));
        }

        [Fact]
        public void DeconstructionRefusesARoomWithAMachineInside()
        {
            using GameSession game = GameSession.Start("j11room");
            Inventory backpack = Backpack(game, "MultiDeconstruct");
            Vector3 room = game.Player.transform.position + game.Player.transform.forward * 6;
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Room1"), room, Quaternion.identity);
            // The heater is offset from the room's position so that it stands inside the room.
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Heater1"), room + new Vector3(1.5f, 0.2f, 1.5f), Quaternion.identity);
            Equip(game, "MultiDeconstruct");

            game.Devices.Scroll(1);
            // Looking down aims at the room before the Action.
            game.Devices.Look(0, -150);
            game.RunFor(0.5f);
            game.Tap("Action");
            game.RunFor(2f);

            Assert.Contains("HoverText: Something is built inside", game.Devices.Screen());
            Assert.Single(WorldObjectsHandler.Instance.GetConstructedWorldObjects(), wo => wo.GetGroup().GetId() == "Room1");
            // The refusal gives nothing back to the backpack.
            Assert.Empty(backpack.GetInsideWorldObjects());
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));
        }

        [Fact]
        public void UsingATokenCrateFromTheBackpackGivesItsTerraTokens()
        {
            using GameSession game = GameSession.Start("j06tokens");
            Inventory backpack = Backpack(game, "TokenCrate1");
            game.RunFor(3f);
            game.Tap("OpenInventory");
            // A right click uses the crate. It credits 50 tokens and consumes the crate.
            Assert.True(game.Devices.RightClick("Backpack/InventoryDisplayer(Clone)/Grid/TokenCrate1"));
            game.RunFor(0.5f);

            Assert.Contains("PopupText: Terra tokens gained : 50", game.Devices.Screen());
            Assert.Equal(50, TokensHandler.Instance.GetTokensNumber());
            Assert.Empty(backpack.GetInsideWorldObjects());
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));
        }

        [Fact]
        public void RecyclerTurnsTheItemPutInItIntoItsIngredientsAndTakesOneAtATime()
        {
            using GameSession game = GameSession.Start("j11recycler");
            Inventory backpack = Backpack(game, "OxygenTank1", "Silicon");
            // The recycler is raised above the InFront height. The looks below aim first at its
            // inventory and then at its recycle action.
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Recycler1"), game.Player.transform.position + game.Player.transform.forward * 2 + new Vector3(0, 1.3f, 0), Quaternion.identity);
            game.RunFor(3f);

            game.Devices.Look(0, 200);
            game.RunFor(0.5f);
            game.Tap("Action");
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/OxygenTank1"));
            game.RunFor(0.1f);
            // The silicon is refused because the recycler already holds the tank, one item at a
            // time.
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/Silicon"));
            game.RunFor(0.1f);
            Assert.Equal(new[] { "Silicon" }, Ids(backpack));
            game.Tap("Escape");
            game.Devices.Look(0, -200);
            game.RunFor(0.5f);
            Assert.Contains("HoverText: Recycle", game.Devices.Screen());
            game.Tap("Action");
            game.RunFor(1f);

            // The tank is gone from every world object, not only from the backpack.
            Assert.DoesNotContain(WorldObjectsHandler.Instance.GetAllWorldObjects().Values, wo => wo.GetGroup().GetId() == "OxygenTank1");
            // Its ingredients come out in the world. They are sorted so the check does not depend
            // on the order they appear in.
            Assert.Equal(new[] { "Cobalt", "Iron" }, InTheWorld().OrderBy(id => id));
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));
        }

        [Fact]
        public void HoveringAnItemShowsItsInfosAndARecipeGreysWhatTheBackpackLacks()
        {
            using GameSession game = GameSession.Start("j41");
            Backpack(game, "Vegetable0Growable", "Silicon");
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("CraftStation1"), InFront(game), Quaternion.identity);
            game.RunFor(3f);

            game.Tap("OpenInventory");
            Assert.True(game.Devices.Hover("Backpack/InventoryDisplayer(Clone)/Grid/Vegetable0Growable"));
            string screen = game.Devices.Screen();
            Assert.Contains("Name: Vegetable", screen);
            Assert.Contains("ActionsText: Right click to use", screen);
            // These hover texts are the item's infos: its name, its use action and its food value.
            Assert.Contains("InfosText: Food value : 10", screen);
            game.Tap("Escape");
            game.RunFor(0.5f);

            game.Tap("Action");
            Assert.True(game.Devices.Hover("UiWindowCraft/Grid/OxygenCapsule1"));
            // Removing carriage returns lets the newline match on any line ending. The newline
            // shows that no greyed mark follows, since the backpack holds silicon.
            Assert.Contains("Ingredient0: item Silicon\n", game.Devices.Screen().Replace("\r", ""));
            Assert.True(game.Devices.Hover("UiWindowCraft/Grid/OxygenTank1"));
            // The backpack holds no cobalt, so the oxygen tank's second ingredient is greyed.
            Assert.Contains("Ingredient1: item Cobalt (greyed)", game.Devices.Screen());
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));
        }

        [Fact]
        public void HoveringAGeneticTraitOrADnaSequenceShowsEachTraitsLine()
        {
            using GameSession game = GameSession.StartWithSaveFile("j41traits", AnimalsTests.WithPlayer(MachinesTests.Save(0,
                new[] { AnimalsTests.Trait(1, DataConfig.GeneticTraitType.ColorA, 0), MachinesTests.Wo(2, "DNASequence", "0,0,0", 11), AnimalsTests.Trait(3, DataConfig.GeneticTraitType.Size, 3) },
                MachinesTests.Inv(11, 8, 3)).Replace("{\"id\":1,\"woIds\":\"\"", "{\"id\":1,\"woIds\":\"205000001,205000002\"")));
            // The save's first inventory, with id 1, has its empty woIds replaced so that the game
            // starts with the trait and the sequence in the backpack. The test waits for the
            // player to join, with 60 as the limit.
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            game.RunFor(1f);

            game.Tap("OpenInventory");
            Assert.True(game.Devices.Hover("Backpack/InventoryDisplayer(Clone)/Grid/GeneticTrait"));
            Assert.Contains("TraitName: Color A", game.Devices.Screen());
            Assert.True(game.Devices.Hover("Backpack/InventoryDisplayer(Clone)/Grid/DNASequence"));
            // Hovering the sequence shows lines for the traits it holds, here the size trait with
            // its value.
            Assert.Contains("TraitName: Size\nTraitValue: 3", game.Devices.Screen().Replace("\r", ""));
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));
        }

        [Fact]
        public void TreeGrowerRefusesAnItemThatIsNotATreeSeed()
        {
            using GameSession game = GameSession.StartWithSaveFile("j06authorized", AnimalsTests.WithPlayer(MachinesTests.Save(0,
                new[] { MachinesTests.Wo(1, "TreeSpreader1", "503,20,500", 10), MachinesTests.Wo(2, "EnergyGenerator1", "510,20,490"), MachinesTests.Wo(3, "Iron", "0,0,0"), MachinesTests.Wo(4, "Tree0Seed", "0,0,0") },
                MachinesTests.Inv(10, 1)).Replace("{\"id\":1,\"woIds\":\"\"", "{\"id\":1,\"woIds\":\"205000003,205000004\"")));
            // The save holds the tree spreader, a generator, and a backpack given iron and a tree
            // seed through the replaced woIds. The spreader's linked inventory is the one with id
            // 10.
            Assert.True(game.Boot.RunUntilPlayerJoined(60f));
            // Looking down aims at the tree spreader for the Action.
            game.Devices.Look(0, -300);
            game.RunFor(1f);

            game.Tap("Action");
            // Iron is refused and stays in the backpack. The seed is accepted into inventory 10.
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/Iron"));
            game.RunFor(0.1f);
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/Tree0Seed"));
            game.RunFor(0.1f);
            Assert.Equal(new[] { "Iron" }, Ids(game.Player.GetPlayerBackpack().GetInventory()));
            Assert.Equal(new[] { "Tree0Seed" }, Ids(InventoriesHandler.Instance.GetInventoryById(10)));
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));
        }

        // Items given to the backpack as picked up, in this order.
        private static Inventory Backpack(GameSession game, params string[] groupIds)
        {
            // The live backpack inventory is returned, so callers read its content again after UI
            // actions.
            Inventory backpack = game.Player.GetPlayerBackpack().GetInventory();
            foreach (string id in groupIds)
            {
                // Each id makes a new item, so a repeated id gives repeated items, in the same
                // order.
                InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId(id), backpack);
            }
            return backpack;
        }

        // The item equipped through the equipment window, which is closed again.
        private static void Equip(GameSession game, string groupId)
        {
            // The wait matches the one tests make before their first window, so the backpack grid
            // is ready.
            game.RunFor(3f);
            game.Tap("OpenInventory");
            // A click on a backpack item while the equipment window is open equips it.
            Assert.True(game.Devices.Click("Backpack/InventoryDisplayer(Clone)/Grid/" + groupId));
            game.Tap("Escape");
            game.RunFor(0.5f);
        }

        // A building's place where the player, as he stands after joining, aims at it.
        private static Vector3 InFront(GameSession game)
        {
            // Two units ahead and one up. Tests place containers and craft stations here before
            // aiming at them.
            return game.Player.transform.position + game.Player.transform.forward * 2 + Vector3.up;
        }

        // The items lying in the world but the planet scene's own.
        private static IEnumerable<string> InTheWorld()
        {
            // Items held in inventories have no game object, and scene-owned ids and buildings are
            // filtered out. What remains is items dropped or spawned during the test.
            return WorldObjectsHandler.Instance.GetAllWorldObjects().Values
                .Where(wo => wo.GetGameObject() != null && wo.GetGroup() is GroupItem && !WorldObjectsIdHandler.IsWorldObjectFromScene(wo.GetId()))
                .Select(wo => wo.GetGroup().GetId());
        }

        private static IEnumerable<string> Ids(Inventory inventory)
        {
            // Ids come in inventory order, which the tests assert.
            return inventory.GetInsideWorldObjects().Select(wo => wo.GetGroup().GetId());
        }
    }
}
