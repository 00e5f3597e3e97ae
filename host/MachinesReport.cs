/*
 * Writes "[Host]" lines on the game's living things and the machines that grow them, read directly
 * from the scene's objects. The sections come in a fixed order: larvae near the local player (only
 * when there is one), each grower, each flock, each spawner on the floor, then each wild animal
 * spawner spot. In the flock and plant lists, repeated ids are counted instead of repeated.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The report's wild animals line: each wild spawner spot, its herd's inventory and the DNA sequences in it, each with
    // its traits (species and value, colours); the larvae line: the larvae lying around the player; each grower's growth
    // and what grows on it; each flock's children; the plants each spawner on the floor spread.
    public static class MachinesReport
    {
        public static void Write(TextWriter output)
        {
            PlayerMainController player = GameBoot.LocalPlayer();
            if (player != null)
            {
                List<string> larvae = new List<string>();
                // Listed are world objects that have a game object in the scene and whose group is
                // among those the player's larvae spawner can spawn, with their distance rounded
                // to whole metres.
                foreach (WorldObject worldObject in WorldObjectsHandler.Instance.GetAllWorldObjects().Values)
                {
                    if (worldObject.GetGameObject() != null && player.GetPlayerLarvaeAround().larvaesToSpawn.Exists(group => group.id == worldObject.GetGroup().GetId()))
                    {
                        larvae.Add($"{worldObject.GetGroup().GetId()} {Vector3.Distance(worldObject.GetPosition(), player.transform.position):0} m away");
                    }
                }
                output.WriteLine($"[Host] larvae around the player: {(larvae.Count == 0 ? "none" : string.Join(", ", larvae))}");
            }
            foreach (MachineGrower grower in Object.FindObjectsByType<MachineGrower>(FindObjectsSortMode.None))
            {
                WorldObject machine = grower.GetComponent<WorldObjectAssociated>().GetWorldObject();
                // Only the spawn point's first child is reported as what grows, and its scale is
                // read on the x axis.
                Transform grown = grower.spawnPoint.transform.childCount > 0 ? grower.spawnPoint.transform.GetChild(0) : null;
                output.WriteLine($"[Host] grower {machine.GetGroup().GetId()} #{machine.GetId()}: growth {grower.GetComponent<GrowthProxy>().GetGrowth():0}%, "
                    + (grown == null ? "nothing on it" : $"{grown.name} of scale {grown.localScale.x:0.##} on it"));
            }
            foreach (FlockController flock in Object.FindObjectsByType<FlockController>(FindObjectsSortMode.None))
            {
                List<string> children = new List<string>();
                // The flock's children list is read by its field name; a null list counts as no
                // children.
                foreach (FlockChild child in (List<FlockChild>)Serialized.Get(flock, "flockChildren") ?? new List<FlockChild>())
                {
                    children.Add(child.GetFlockGroup().GetId());
                }
                WorldObjectAssociated machine = flock.GetComponentInParent<WorldObjectAssociated>();
                // A flock belonging to a world object is named by that object's group and id,
                // others by the flock's own name; ids are counted, so A, A, B gives "3 children (A
                // x2, B x1)".
                output.WriteLine($"[Host] flock of {(machine == null ? flock.name : machine.GetWorldObject().GetGroup().GetId() + " #" + machine.GetWorldObject().GetId())}: "
                    + $"{children.Count} children{(children.Count == 0 ? "" : " (" + string.Join(", ", children.GroupBy(id => id).Select(group => group.Key + " x" + group.Count())) + ")")}");
            }
            foreach (WorldAutoSpawnerOnFloor spawner in Object.FindObjectsByType<WorldAutoSpawnerOnFloor>(FindObjectsSortMode.None))
            {
                List<string> plants = new List<string>();
                foreach (Transform plant in spawner.grownThingsContainer.transform)
                {
                    // Instantiated copies carry Unity's "(Clone)" suffix; stripping it lets copies
                    // of one plant be counted together.
                    plants.Add(plant.name.Replace("(Clone)", ""));
                }
                Vector3 position = spawner.transform.position;
                output.WriteLine($"[Host] spawner on the floor {spawner.name} at ({position.x:0}, {position.y:0}, {position.z:0}): {plants.Count} plants"
                    + (plants.Count == 0 ? "" : " (" + string.Join(", ", plants.GroupBy(id => id).Select(group => group.Key + " x" + group.Count())) + ")"));
            }
            foreach (WorldAnimalSpawnerData spot in Object.FindObjectsByType<WorldAnimalSpawnerData>(FindObjectsSortMode.None))
            {
                // The spot's world object id comes from the unique id on it or a parent; with no
                // such world object, or no inventory linked to it, the line says "no herd".
                int id = spot.GetComponentInParent<WorldUniqueId>().GetWorldUniqueId();
                WorldObject herd = WorldObjectsHandler.Instance.GetWorldObjectViaId(id);
                Inventory inventory = herd == null ? null : InventoriesHandler.Instance.GetInventoryById(herd.GetLinkedInventoryId());
                List<string> sequences = new List<string>();
                // The inventory's list is copied before the loop, and each sequence's own linked
                // inventory holds its traits.
                foreach (WorldObject sequence in inventory == null ? new List<WorldObject>() : new List<WorldObject>(inventory.GetInsideWorldObjects()))
                {
                    List<string> traits = new List<string>();
                    foreach (WorldObject trait in InventoriesHandler.Instance.GetInventoryById(sequence.GetLinkedInventoryId()).GetInsideWorldObjects())
                    {
                        Color color = trait.GetColor();
                        // Each colour channel keeps at most one decimal, so a colour of (1, 0.5,
                        // 0) prints as (1, 0.5, 0).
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
