namespace SpaceCraft.Host
{
    // The buildings of the construction window beside GameAssets' own: a room with a wall and a floor panel, the window
    // and glass floor panels built on those, the recycler and a floater.
    public static class BuildAssets
    {
        public static void Add(GameAssets assets)
        {
            GroupDataItem iron = assets.Item("Iron");
            GroupDataItem silicon = assets.Item("Silicon");
            assets.Add(GroupAssets.Constructible("Room1", ConstructionPrefabs.Room(), DataConfig.GroupCategory.BaseBuilding, iron, iron));
            assets.Add(GroupAssets.Constructible("WallGlass1", ConstructionPrefabs.PanelGhost("WallGlass1", DataConfig.BuildPanelType.Wall, DataConfig.BuildPanelSubType.WallGlass), DataConfig.GroupCategory.BaseBuilding, silicon));
            assets.Add(GroupAssets.Constructible("FloorGlass1", ConstructionPrefabs.PanelGhost("FloorGlass1", DataConfig.BuildPanelType.Floor, DataConfig.BuildPanelSubType.FloorGlass), DataConfig.GroupCategory.BaseBuilding, silicon));
            assets.Add(GroupAssets.Constructible("Recycler1", ConstructionPrefabs.Recycler(), DataConfig.GroupCategory.Machines, iron, silicon)).inventorySize = 1;
            assets.Add(GroupAssets.Constructible("Floater1", ConstructionPrefabs.Floater(), DataConfig.GroupCategory.BaseBuilding, iron));
        }
    }
}
