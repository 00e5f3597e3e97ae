namespace SpaceCraft.Host
{
    // The rockets that the map reads once sent to space (their world objects): the map rockets of the first two tiers
    // (the map's camera view and how far it zooms) and the informations rocket (the markers on the map), crafted at the
    // launch platform like the oxygen rocket.
    public static class MapAssets
    {
        public static void Create(GameAssets assets)
        {
            GroupDataItem iron = assets.Item("Iron");
            GroupDataItem cobalt = assets.Item("Cobalt");
            GroupDataItem silicon = assets.Item("Silicon");
            assets.Add(GroupAssets.WithRecipe(GroupAssets.Item("RocketMap1", SpacePrefabs.Rocket("RocketMap1")), iron, iron, silicon));
            assets.Add(GroupAssets.WithRecipe(GroupAssets.Item("RocketMap2", SpacePrefabs.Rocket("RocketMap2")), iron, cobalt, silicon));
            assets.Add(GroupAssets.WithRecipe(GroupAssets.Item("RocketInformations1", SpacePrefabs.Rocket("RocketInformations1")), iron, silicon, silicon));
            // Each rocket is crafted at the launch platform, onto it.
            foreach (string id in new[] { "RocketOxygen1", "RocketMap1", "RocketMap2", "RocketInformations1" })
            {
                assets.Item(id).craftableInList.Add(DataConfig.CraftableIn.CraftRocket);
                assets.Item(id).craftedInWorld = true;
            }
        }
    }
}
