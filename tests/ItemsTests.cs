using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace SpaceCraft.Tests
{
    // J06 inventories, J09 crafting, J10 building, J11 deconstructing, J41 item infos: the windows as the player uses them.
    public class ItemsTests
    {
        [Fact]
        public void ContainerWindowMovesItemsBothWaysAndTheInventoryKeyOpensTheEquipment()
        {
            using GameSession game = GameSession.Start("j06");
            Inventory backpack = Backpack(game, "Iron", "Cobalt", "Iron");
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Container1"), InFront(game), Quaternion.identity);
            game.RunFor(3f);

            game.Tap("Action");
            game.RunFor(0.1f);
            UiWindowContainer window = (UiWindowContainer)Managers.GetManager<WindowsHandler>().GetWindowViaUiId(DataConfig.UiType.Container);
            Assert.True(window.gameObject.activeSelf);
            Pointer.Click(Blocks(window.playerInventoryContainer)[1].gameObject);
            game.RunFor(0.1f);
            Inventory container = window.GetOtherInventory(backpack);
            Assert.Equal(new[] { "Cobalt" }, Ids(container));
            Assert.Equal("Cobalt", Blocks(window.containerInventoryContainer)[0].groupImage.sprite.name);

            Pointer.Click(window.playerInventoryContainer.transform.Find("InventoryDisplayer(Clone)/Icons/MoveAll").gameObject);
            game.RunFor(0.1f);
            Assert.Empty(backpack.GetInsideWorldObjects());
            Pointer.Click(window.containerInventoryContainer.transform.Find("InventoryDisplayer(Clone)/Icons/Sort").gameObject);
            game.RunFor(0.1f);
            Assert.Equal(new[] { "Cobalt", "Iron", "Iron" }, Ids(container));

            game.Tap("Escape");
            game.RunFor(0.5f);
            game.Tap("OpenInventory");
            game.RunFor(0.1f);
            UiWindowEquipment equipment = (UiWindowEquipment)Managers.GetManager<WindowsHandler>().GetWindowViaUiId(DataConfig.UiType.Equipment);
            Assert.True(equipment.gameObject.activeSelf);
            Assert.Equal(game.Player.GetPlayerEquipment().GetInventory().GetSize(), Blocks(equipment.equipmentInventoryContainer).Count);
            Assert.Empty(game.Exceptions);
        }

        // Items given to the backpack as picked up, in this order.
        private static Inventory Backpack(GameSession game, params string[] groupIds)
        {
            Inventory backpack = game.Player.GetPlayerBackpack().GetInventory();
            foreach (string id in groupIds)
            {
                InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId(id), backpack);
            }
            return backpack;
        }

        // A building's place where the player, as he stands after joining, aims at it.
        private static Vector3 InFront(GameSession game)
        {
            return game.Player.transform.position + game.Player.transform.forward * 2 + Vector3.up;
        }

        private static List<InventoryBlock> Blocks(GameObject windowPart)
        {
            return windowPart.GetComponentInChildren<InventoryDisplayer>().GetInventoryBlocks();
        }

        private static IEnumerable<string> Ids(Inventory inventory)
        {
            return inventory.GetInsideWorldObjects().Select(wo => wo.GetGroup().GetId());
        }
    }
}
