using System.Collections.Generic;

namespace SpaceCraft.Tests
{
    // Save files as JSONExport writes them: the world state (its unit levels given as JSON members, e.g. "\"unitHeatLevel\":5"),
    // the landing pod and the given buildings in a row beside the spawn point, the player's two inventories and a Standard game on Prime.
    public static class SaveFiles
    {
        public static string World(string unitLevels, params string[] buildings)
        {
            // The landing pod always comes first, at 500,20,500; the buildings follow in the order
            // given.
            List<string> objects = new List<string> { WorldObject(205227905, "EscapePod", "500,20,500") };
            for (int i = 0; i < buildings.Length; i++)
            {
                // Each building is 3 m further along x from 506,20,506: the third (i = 2) sits at
                // 512,20,506 with id 205000102.
                objects.Add(WorldObject(205000100 + i, buildings[i], (506 + 3 * i) + ",20,506"));
            }
            // Chunks are split on '@' and world objects on "|\n"; inventories 1 (12 slots) and 2
            // (4 slots) start empty.
            return "{" + unitLevels + "}@@" + string.Join("|\n", objects) + "@{\"id\":1,\"woIds\":\"\",\"size\":12}|\n{\"id\":2,\"woIds\":\"\",\"size\":4}@{}@@@"
                + "{\"planetId\":\"Prime\",\"mode\":\"Standard\",\"dyingConsequencesLabel\":\"DropSomeItems\",\"startLocationLabel\":\"Standard\",\"hasPlayedIntro\":true,"
                + "\"modifierTerraformationPace\":1.0,\"modifierPowerConsumption\":1.0,\"modifierGaugeDrain\":1.0,\"modifierMultiplayerTerraformationFactor\":1.0}@@";
        }

        private static string WorldObject(int id, string groupId, string position)
        {
            return "{\"id\":" + id + ",\"gId\":\"" + groupId + "\",\"liId\":0,\"liGrps\":\"\",\"pos\":\"" + position + "\",\"rot\":\"0,0,0,1\",\"wear\":0,\"pnls\":\"\",\"color\":\"0,0,0,0\",\"text\":null,\"grwth\":0}";
        }
    }
}
