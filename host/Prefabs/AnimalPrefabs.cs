using Unity.Netcode;
using UnityEngine;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The animals' prefabs: the enclosure (its gate, opened, on its -x side; its animals stand around its centre),
    // the feeder and an animal that the player pets (its DNA's size, colours and pattern set on its model).
    public static class AnimalPrefabs
    {
        public static GameObject Enclosure(GroupData feeder)
        {
            return Building("AnimalEnclosure1", new Vector3(0.5f, 2, 2), (root, model) =>
            {
                model.transform.localPosition = new Vector3(-2.5f, 0, 0);
                Serialized.Set(root.AddComponent<InventorySpawnContent>(), "_feederGroup", feeder);
                root.AddComponent<WorldUnitGenerationViaInventory>().worldUnitType = DataConfig.WorldUnitType.Animals;
                WorldUnitMultiplierViaInventory multiplier = root.AddComponent<WorldUnitMultiplierViaInventory>();
                multiplier.worldUnitType = DataConfig.WorldUnitType.Animals;
                multiplier.influencedByHunger = true;
            });
        }

        // A hopper: its food and the animals it feeds are lit up while the player aims at it.
        public static GameObject Feeder()
        {
            return Building("AnimalFeeder1", new Vector3(1, 2, 1), (root, model) =>
            {
                model.AddComponent<ActionnableChangeMaterialsOfWorldObjects>().SetMaterialWhenHovering(new Material(Shader.Find("Standard")));
            });
        }

        // An animal: it wanders a little around where it appeared; the player pets it.
        public static GameObject Animal(string name)
        {
            return Objects.CreatePrefab(name, root =>
            {
                root.AddComponent<NetworkObject>();
                root.AddComponent<WorldObjectAssociated>();
                GameObject model = WorldPrefabs.AddModel(root, new Vector3(1.2f, 1.8f, 1.2f));
                BoxCollider box = root.AddComponent<BoxCollider>();
                box.size = new Vector3(1.2f, 1.8f, 1.2f);
                box.center = new Vector3(0, 0.9f, 0);
                Serialized.Set(root.AddComponent<AIAnimalStateController>(), "_wanderRadius", 0.5f);
                root.AddComponent<ActionPet>();
                AnimalCustomizationController looks = root.AddComponent<AnimalCustomizationController>();
                Serialized.Set(looks, "_model", model);
                Serialized.Set(looks, "_variants", new[] { model });
                Serialized.Set(looks, "_patternMasks", new Texture[] { new Texture2D(64, 64) });
                Serialized.Set(looks, "_material", new Material(Shader.Find("Standard")));
            });
        }

        // A building with an inventory, opened on its model, that the player deconstructs.
        private static GameObject Building(string name, Vector3 size, System.Action<GameObject, GameObject> parts)
        {
            return WorldPrefabs.Building(name, size, (root, model) =>
            {
                parts(root, model);
                root.AddComponent<InventoryAssociated>();
                root.AddComponent<InventoryAssociatedProxy>();
                model.AddComponent<ActionOpenable>();
                BuildingPrefabs.Deconstructible(root, model);
            });
        }
    }
}
