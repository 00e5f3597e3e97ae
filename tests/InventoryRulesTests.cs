/*
 * Checks three inventory rules without a running game: capacity, authorized groups, and recipe
 * matching where each ingredient entry needs its own item. Groups come from ItemGroups.Make. The
 * recipe test also registers them with GroupsHandler before reading the recipe back as groups.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SpaceCraft.Tests
{
    public class InventoryRulesTests
    {
        [Fact]
        public void FullInventoryRefusesAnItemAndKeepsItsContent()
        {
            GroupItem iron = ItemGroups.Make("Iron");
            // The second argument acts as the capacity: two adds fill it and the third is refused.
            Inventory inventory = new Inventory(1, 2);

            Assert.True(inventory.AddItem(new WorldObject(10, iron)));
            Assert.True(inventory.AddItem(new WorldObject(11, iron)));
            Assert.True(inventory.IsFull());
            Assert.False(inventory.AddItem(new WorldObject(12, iron)));
            // The refused add leaves the content as it was, with ids 10 and 11 in insertion order
            // and no 12.
            Assert.Equal(new[] { 10, 11 }, inventory.GetInsideWorldObjects().Select(wo => wo.GetId()));
        }

        [Fact]
        public void AuthorizedGroupsRefuseOtherGroups()
        {
            GroupItem iron = ItemGroups.Make("Iron");
            GroupItem ice = ItemGroups.Make("Ice");
            Inventory inventory = new Inventory(1, 5);
            // Once a group is authorized, items of any other group are refused even when there is
            // free room.
            inventory.AddAuthorizedGroup(ice);

            Assert.False(inventory.AddItem(new WorldObject(10, iron)));
            Assert.True(inventory.AddItem(new WorldObject(11, ice)));
        }

        [Fact]
        public void RecipeIngredientsMustAllBePresentOncePerEntry()
        {
            GroupItem iron = ItemGroups.Make("Iron");
            GroupItem ice = ItemGroups.Make("Ice");
            // Iron and ice are made the known groups before the recipe below is read back as
            // groups.
            GroupsHandler.SetAllGroups(new List<Group> { iron, ice });
            // The data list holds iron twice, then a null, then ice. The null is dropped, which
            // gives the three ingredients asserted below.
            Recipe recipe = new Recipe(new List<GroupDataItem> { (GroupDataItem)iron.GetGroupData(), (GroupDataItem)iron.GetGroupData(), null, (GroupDataItem)ice.GetGroupData() });
            Inventory inventory = new Inventory(1, 5);
            inventory.AddItem(new WorldObject(10, iron));
            inventory.AddItem(new WorldObject(11, ice));

            Assert.Equal(new List<Group> { iron, iron, ice }, recipe.GetIngredientsGroupInRecipe());
            // Each entry is matched against a separate item. The single iron covers the first iron
            // entry and the second finds none, so the result is true, false, true.
            Assert.Equal(new List<bool> { true, false, true }, inventory.ItemsContainsStatus(recipe.GetIngredientsGroupInRecipe()));
            Assert.False(inventory.ContainsItems(recipe.GetIngredientsGroupInRecipe()));

            // A second iron covers the duplicated entry, so every entry is now matched.
            inventory.AddItem(new WorldObject(12, iron));
            Assert.True(inventory.ContainsItems(recipe.GetIngredientsGroupInRecipe()));
        }
    }
}
