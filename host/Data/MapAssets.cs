namespace SpaceCraft.Host
{
    // The rockets that the map reads once sent to space (their world objects): the map rockets of the first two tiers
    // (the map's camera view and how far it zooms) and of the fourth (the farthest zoom and the map's move arrows), and
    // the informations rocket (the markers on the map), crafted at the launch platform like the oxygen rocket.
    public static class MapAssets
    {
        public static void Create(GameAssets assets)
        {
            foreach (string id in new[] { "RocketMap1", "RocketMap2", "RocketMap4", "RocketInformations1" })
            {
                GroupDataItem rocket = GroupAssets.Item(id, SpacePrefabs.Rocket(id));
                assets.Add(rocket);
            }
            GroupDataItem iron = assets.Item("Iron");
            GroupDataItem cobalt = assets.Item("Cobalt");
            GroupDataItem silicon = assets.Item("Silicon");
            GroupAssets.WithRecipe(assets.Item("RocketMap1"), iron, iron, silicon);
            GroupAssets.WithRecipe(assets.Item("RocketMap2"), iron, cobalt, silicon);
            GroupAssets.WithRecipe(assets.Item("RocketMap4"), iron, cobalt, cobalt);
            GroupAssets.WithRecipe(assets.Item("RocketInformations1"), iron, silicon, silicon);
            // Each rocket is crafted at the launch platform, onto it.
            foreach (string id in new[] { "RocketOxygen1", "RocketMap1", "RocketMap2", "RocketMap4", "RocketInformations1" })
            {
                assets.Item(id).craftableInList.Add(DataConfig.CraftableIn.CraftRocket);
                assets.Item(id).craftedInWorld = true;
            }
        }
    }
}
