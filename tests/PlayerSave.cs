/*
 * Builds the text of a save file for tests to load. Text joins its sections with "@" and collects
 * the world objects in one list: the escape pod first, then a line per item, which Items adds
 * while it numbers the backpack and equipment items. WorldObject writes each object's line.
 * Numbers go through Invariant so they print the same on any machine.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SpaceCraft.Tests
{
    // A save file as JSONExport writes it: the escape pod, the host player at a place with its gauges, items in its
    // backpack (inventory 1) and equipment (inventory 2), and the game settings' gauge drain and dying consequences.
    internal static class PlayerSave
    {
        /// <summary>
        /// Position and gauges fill the host player's section. gaugeDrain and dying fill the
        /// settings section.
        /// </summary>
        public static string Text(Vector3 position, float oxygen, float water, float health, string[] backpack, string[] equipment, double gaugeDrain = 1, string dying = "DropSomeItems")
        {
            // The escape pod is always the first world object, at a fixed place. Item lines are
            // appended after it.
            List<string> worldObjects = new List<string> { WorldObject(203441872, "EscapePod", "500,20,500") };
            // Backpack ids count up from 200000101 and equipment ids from 200000201. For example,
            // a backpack of { "Iron", "Ice" } gives "200000101,200000102".
            string backpackIds = Items(backpack, 200000101, worldObjects);
            string equipmentIds = Items(equipment, 200000201, worldObjects);
            // Inventory 1 (size 12) and inventory 2 (size 4) list those ids in woIds, which is how
            // the items end up in the backpack and the equipment.
            return "{\"unitOxygenLevel\":0.0,\"unitHeatLevel\":0.0,\"unitPressureLevel\":0.0,\"unitPlantsLevel\":0.0,\"unitInsectsLevel\":0.0,\"unitAnimalsLevel\":0.0,\"terraTokens\":0,\"allTimeTerraTokens\":0,\"unlockedGroups\":\"\",\"openedInstanceSeed\":0,\"openedInstanceTimeLeft\":0}"
                + "@{\"id\":0,\"name\":\"Convict-1\",\"inventoryId\":1,\"equipmentId\":2,\"playerPosition\":\"" + Invariant(position.x) + "," + Invariant(position.y) + "," + Invariant(position.z)
                + "\",\"playerRotation\":\"0,0.7071068,0,0.7071067\",\"playerGaugeOxygen\":" + Invariant(oxygen) + ",\"playerGaugeThirst\":" + Invariant(water) + ",\"playerGaugeHealth\":" + Invariant(health) + ",\"host\":true}"
                + "@" + string.Join("|\n", worldObjects)
                + "@{\"id\":1,\"woIds\":\"" + backpackIds + "\",\"size\":12}|\n{\"id\":2,\"woIds\":\"" + equipmentIds + "\",\"size\":4}"
                + "@{\"craftedObjects\":0,\"totalSaveFileLoad\":0,\"totalSaveFileTime\":0}@@@"
                + "{\"saveDisplayName\":\"\",\"planetId\":\"Prime\",\"modifierTerraformationPace\":1.0,\"modifierPowerConsumption\":1.0,\"modifierGaugeDrain\":" + Invariant(gaugeDrain)
                + ",\"modifierMeteoOccurence\":1.0,\"unlockedSpaceTrading\":false,\"unlockedOreExtrators\":false,\"unlockedTeleporters\":false,\"unlockedDrones\":false,\"unlockedAutocrafter\":false,\"unlockedEverything\":false,\"freeCraft\":false,\"randomizeMineables\":false,\"modifierMultiplayerTerraformationFactor\":1.0,\"mode\":\"Standard\",\"dyingConsequencesLabel\":\"" + dying
                + "\",\"startLocationLabel\":\"Standard\",\"worldSeed\":1519862037,\"hasPlayedIntro\":true,\"gameStartLocation\":\"Standard\"}@@@";
        }

        /// <summary>
        /// Adds one world object at 0,0,0 for each group id and returns the ids joined by commas.
        /// An empty array adds nothing and returns "".
        /// </summary>
        private static string Items(string[] groupIds, int firstId, List<string> worldObjects)
        {
            List<string> ids = new List<string>();
            for (int i = 0; i < groupIds.Length; i++)
            {
                ids.Add((firstId + i).ToString());
                worldObjects.Add(WorldObject(firstId + i, groupIds[i], "0,0,0"));
            }
            return string.Join(",", ids);
        }

        private static string WorldObject(int id, string groupId, string position)
        {
            return "{\"id\":" + id + ",\"gId\":\"" + groupId + "\",\"liId\":0,\"liGrps\":\"\",\"pos\":\"" + position + "\",\"rot\":\"0,0.70710677,0,0.70710677\",\"wear\":0,\"pnls\":\"\",\"color\":\"0,0,0,0\",\"text\":null,\"grwth\":0}";
        }

        /// <summary>
        /// With InvariantCulture, 0.5 prints as "0.5", not "0,5". A comma would break the JSON
        /// number and the comma-separated position.
        /// </summary>
        private static string Invariant(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
