namespace SpaceCraft.Host
{
    // The rockets that the map reads once sent to space (their world objects): the map rockets of the first two tiers
    // (the map's camera view and how far it zooms) and of the fourth (the farthest zoom and the map's move arrows), and
    // the informations rocket (the markers on the map).
    public static class MapAssets
    {
        public static void Create(GameAssets assets)
        {
            foreach (string id in new[] { "RocketMap1", "RocketMap2", "RocketMap4", "RocketInformations1" })
            {
                GroupDataItem rocket = GroupAssets.Item(id, SpacePrefabs.Rocket(id));
                assets.Add(rocket);
            }
        }
    }
}
