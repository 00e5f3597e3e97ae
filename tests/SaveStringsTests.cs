/*
 * Each test turns a WorldObject or an Inventory into its jsonable form with JsonablesHelper and
 * back, then compares the fields that return. The world object also goes through JsonUtility text,
 * as in a save file, under a culture with a decimal comma. Each test registers its groups with
 * GroupsHandler.SetAllGroups before converting. The loaded object's group is expected to be the
 * registered instance itself.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>
    /// There is no shared fixture. Each test builds its own groups and objects.
    /// </summary>
    public class SaveStringsTests
    {
        [Fact]
        public void WorldObjectSurvivesItsSaveStringsInAnyCulture()
        {
            // The thread's culture is kept here so the finally block can restore it. Otherwise
            // later tests on this thread would run under fr-FR.
            CultureInfo previous = Thread.CurrentThread.CurrentCulture;
            // fr-FR writes 1.5 as "1,5". Any culture-dependent float formatting would then clash
            // with the commas that separate components in strings like "500,20,500".
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                GroupItem iron = ItemGroups.Make("Iron");
                GroupItem ice = ItemGroups.Make("Ice");
                GroupsHandler.SetAllGroups(new List<Group> { iron, ice });
                // Angles that are not whole numbers test that the rotation survives the trip
                // through text exactly.
                Quaternion rotation = Quaternion.Euler(10.5f, -33.25f, 170f);
                // The asserts below show which arguments must come back: text "sign", linked
                // groups {ice}, linked inventory 7, secondary inventories {8, 9} and panels {1, 0,
                // 2}. The other arguments are not checked.
                WorldObject original = new WorldObject(205, iron, new Vector3(1.5f, -20.125f, 3000.75f), rotation, new Color(0.1f, 0.2f, 0.3f, 0.4f), "sign",
                    new List<Group> { ice }, 7, new List<int> { 8, 9 }, new List<int> { 1, 0, 2 }, 50, 2, 3, 4, 12.5f);

                JsonableWorldObject saved = JsonablesHelper.WorldObjectToJsonable(original);
                // The jsonable goes through JSON text both ways, not just between objects.
                WorldObject loaded = JsonablesHelper.JsonableToWorldObject(JsonUtility.FromJson<JsonableWorldObject>(JsonUtility.ToJson(saved)));

                Assert.Equal(iron, loaded.GetGroup());
                Assert.Equal(original.GetPosition(), loaded.GetPosition());
                Assert.Equal(rotation, loaded.GetRotation());
                Assert.Equal(original.GetColor(), loaded.GetColor());
                Assert.Equal(new List<Group> { ice }, loaded.GetLinkedGroups());
                Assert.Equal(new List<int> { 8, 9 }, loaded.GetSecondaryInventoriesId());
                // The panel ids are deliberately out of order, so their order must be kept, not
                // only their members.
                Assert.Equal(new List<int> { 1, 0, 2 }, loaded.GetPanelsId());
                Assert.Equal(7, loaded.GetLinkedInventoryId());
                Assert.Equal("sign", loaded.GetText());
            }
            finally
            {
                // Restored even when an assert above fails.
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }

        [Fact]
        public void InventoryKeepsItsItemsSizeAndLogisticsThroughItsSaveString()
        {
            GroupItem iron = ItemGroups.Make("Iron");
            GroupItem ice = ItemGroups.Make("Ice");
            GroupsHandler.SetAllGroups(new List<Group> { iron, ice });
            WorldObject first = new WorldObject(10, iron);
            WorldObject second = new WorldObject(11, ice);
            // From the asserts: id 3, six slots, supplies ice, demands iron, priority 2.
            Inventory inventory = new Inventory(3, 6, null, new HashSet<Group> { ice }, new HashSet<Group> { iron }, 2);
            inventory.AddItem(first);
            inventory.AddItem(second);

            // The dictionary maps the saved item ids back to objects. So the loaded inventory must
            // hold these same two instances, first then second.
            Inventory loaded = JsonablesHelper.JsonableToInventory(JsonablesHelper.InventoryToJsonable(inventory),
                new Dictionary<int, WorldObject> { { 10, first }, { 11, second } });

            Assert.Equal(3, loaded.GetId());
            Assert.Equal(6, loaded.GetSize());
            Assert.Equal(new[] { first, second }, loaded.GetInsideWorldObjects());
            Assert.Equal(new HashSet<Group> { ice }, loaded.GetLogisticEntity().GetSupplyGroups());
            Assert.Equal(new HashSet<Group> { iron }, loaded.GetLogisticEntity().GetDemandGroups());
            Assert.Equal(2, loaded.GetLogisticEntity().GetPriority());
        }
    }
}
