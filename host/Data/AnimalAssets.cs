using System.Collections.Generic;

namespace SpaceCraft.Host
{
    // The animals' groups, added once the genetics groups are made: an enclosure (the DNA sequences inside spawn their
    // animals, each one adding to the enclosure's animals multiplier), a feeder (the enclosure's animals eat its food once
    // hungry) and the planet's animal, species 0 (the species the wild spawners give).
    public static class AnimalAssets
    {
        public static void Create(GameAssets assets)
        {
            assets.Item("DNASequence").unitMultiplierAnimals = 100;
            GroupDataItem iron = assets.Item("Iron");
            GroupDataConstructible feeder = assets.Add(GroupAssets.Constructible("AnimalFeeder1", AnimalPrefabs.Feeder(), DataConfig.GroupCategory.Biomass, iron));
            feeder.inventorySize = 4;
            GroupDataConstructible enclosure = assets.Add(GroupAssets.Constructible("AnimalEnclosure1", AnimalPrefabs.Enclosure(feeder), DataConfig.GroupCategory.Biomass, iron, assets.Item("Silicon")));
            enclosure.inventorySize = 4;
            enclosure.unitGenerationAnimals = 0.5f;
            assets.Planet.animals = new List<PlanetData.AnimalDefinition>
            {
                new PlanetData.AnimalDefinition { id = 0, prefab = AnimalPrefabs.Animal("Animal0") }
            };
        }
    }
}
