using System.Collections.Generic;
using System.IO;
using Tessera;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The report's instance line: the world instance open through the portal generators (its seed, the time left) and
    // the wreck tiles and the world objects (props, loot containers and their loot) generated in it, the scene's layout
    // (the objects its variation shows); a wreck line for each wreck generator (of an instance, owner its seed, or of the
    // planet, owner 0) with its entrance and vault.
    public static class InstanceReport
    {
        public static void Write(TextWriter output)
        {
            // Every wreck generator in the scene gets a line, of the planet and of any instance,
            // even when no instance is open.
            foreach (GenerateOnTrigger wreck in Object.FindObjectsByType<GenerateOnTrigger>(FindObjectsSortMode.None))
            {
                // Each wreck needs children at Entrance/Blocker and VaultDoor. Find returns null
                // for a missing path, and the .gameObject access then throws. An active blocker
                // reads as blocked.
                string entrance = wreck.transform.Find("Entrance/Blocker").gameObject.activeSelf ? "blocked" : "open";
                // An active vault door reads as closed.
                string vault = wreck.transform.Find("VaultDoor").gameObject.activeSelf ? "closed" : "open";
                output.WriteLine($"[Host] wreck at {wreck.transform.position} (owner {wreck.GetOwner()}, seed {wreck.GetSeed()}): tiles {wreck.GetComponentInChildren<TesseraGenerator>().transform.childCount}, generated world objects {wreck.GetGeneratedNetworkObjectIds().Count}, entrance {entrance}, vault {vault}");
            }
            WorldInstanceHandler instances = Managers.GetManager<WorldInstanceHandler>();
            // With no handler or no open instance, only the wreck lines are written.
            WorldInstanceData opened = instances != null ? instances.GetOpenedWorldInstanceData() : null;
            if (opened == null)
            {
                return;
            }
            int tiles = 0;
            int generated = 0;
            foreach (GenerateOnTrigger wreck in Object.FindObjectsByType<GenerateOnTrigger>(FindObjectsSortMode.None))
            {
                // Only wrecks owned by the open instance's seed count, not the planet's (owner 0).
                if (wreck.GetOwner() == opened.GetSeed())
                {
                    tiles += wreck.GetComponentInChildren<TesseraGenerator>().transform.childCount;
                    generated += wreck.GetGeneratedNetworkObjectIds().Count;
                }
            }
            List<string> layout = new List<string>();
            // Inactive objects are included, since GetIsEnabled, not the active state, picks the
            // layout.
            foreach (WorldVariationObject shown in Object.FindObjectsByType<WorldVariationObject>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            {
                if (shown.GetIsEnabled())
                {
                    layout.Add(shown.name);
                }
            }
            // FindObjectsSortMode.None gives no order, so the names are sorted to keep the line
            // comparable between runs.
            layout.Sort();
            output.WriteLine($"[Host] instance: {opened.GetSceneName()} seed {opened.GetSeed()}, time left {opened.GetTimeLeft()} s, wreck tiles {tiles}, generated world objects {generated}, layout {string.Join(",", layout)}");
        }
    }
}
