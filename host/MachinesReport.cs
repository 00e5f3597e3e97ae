using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The report's wild animals line: each wild spawner spot, its herd's inventory and the DNA sequences in it, each with
    // its traits (species and value, colours).
    public static class MachinesReport
    {
        public static void Write(TextWriter output)
        {
            foreach (WorldAnimalSpawnerData spot in Object.FindObjectsByType<WorldAnimalSpawnerData>(FindObjectsSortMode.None))
            {
                int id = spot.GetComponentInParent<WorldUniqueId>().GetWorldUniqueId();
                WorldObject herd = WorldObjectsHandler.Instance.GetWorldObjectViaId(id);
                Inventory inventory = herd == null ? null : InventoriesHandler.Instance.GetInventoryById(herd.GetLinkedInventoryId());
                List<string> sequences = new List<string>();
                foreach (WorldObject sequence in inventory == null ? new List<WorldObject>() : new List<WorldObject>(inventory.GetInsideWorldObjects()))
                {
                    List<string> traits = new List<string>();
                    foreach (WorldObject trait in InventoriesHandler.Instance.GetInventoryById(sequence.GetLinkedInventoryId()).GetInsideWorldObjects())
                    {
                        Color color = trait.GetColor();
                        traits.Add($"{trait.GetGeneticTraitType()} {trait.GetGeneticTraitValue()} ({color.r:0.#}, {color.g:0.#}, {color.b:0.#})");
                    }
                    sequences.Add($"{sequence.GetGroup().GetId()} #{sequence.GetId()}: {string.Join(", ", traits)}");
                }
                Vector3 position = spot.transform.position;
                output.WriteLine($"[Host] wild animal spawner #{id} at ({position.x:0}, {position.y:0}, {position.z:0}): "
                    + (inventory == null ? "no herd" : $"inventory #{inventory.GetId()}, {string.Join("; ", sequences)}"));
            }
        }
    }
}
