/*
 * Picks a random spawn point for a planet from the spawn group whose id equals the spawn setting,
 * using an ordinal comparison. Returns null when no group matches.
 */
using UnityEngine;

namespace SpaceCraft
{
    public static class SpawnLocationHandler
    {
        public static PositionAndRotation GetPositionDependingOnSpawnSetting(string spawnSetting, PlanetData planetData)
        {
            foreach (var spawnSettingPositions in planetData.spawnPositions)
            {
                if (string.CompareOrdinal(spawnSettingPositions.id, spawnSetting) == 0)
                {
                    // Random.Range with ints excludes the upper bound, so any index from 0 to
                    // Count - 1 can be chosen.
                    return spawnSettingPositions.positions[Random.Range(0, spawnSettingPositions.positions.Count)];
                }
            }

            return null;
        }
    }
}
