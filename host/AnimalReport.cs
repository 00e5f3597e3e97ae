/*
 * Writes one line describing each active AIAnimalStateController in the scene: its name without
 * "(Clone)", its position, the id, hunger and growth of its associated world object and, once its
 * customization controller is ready, the model's scale and belly colour, read from private fields
 * through Serialized. Entries are joined with "; " and written under a "[Host] animals:" prefix.
 */
using System.IO;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The report's animals line: each animal in the world, where it stands, its DNA sequence's hunger and growth, and the
    // size and (belly) colour its traits give it.
    public static class AnimalReport
    {
        public static void Write(TextWriter output)
        {
            // The separator goes in only after the first entry, so two animals give "A (…) …; B
            // (…) …".
            string line = "";
            foreach (AIAnimalStateController animal in Object.FindObjectsByType<AIAnimalStateController>(FindObjectsSortMode.None))
            {
                WorldObject sequence = animal.GetComponent<WorldObjectAssociated>().GetWorldObject();
                Vector3 position = animal.transform.position;
                // "0.#" keeps at most one decimal: 12.34 prints as 12.3 and 5.0 as 5.
                line += (line.Length > 0 ? "; " : "") + $"{animal.name.Replace("(Clone)", "")} ({position.x:0.#}, {position.y:0.#}, {position.z:0.#}) "
                    + $"of #{sequence.GetId()}, hunger {sequence.GetHunger():0.#}, growth {sequence.GetGrowth():0.#}";
                AnimalCustomizationController looks = animal.GetComponent<AnimalCustomizationController>();
                // A controller that isn't ready yet leaves the entry without scale and colour.
                if (looks != null && looks.IsReady)
                {
                    GameObject model = (GameObject)Serialized.Get(looks, "_model");
                    Color belly = model.GetComponent<Renderer>().sharedMaterial.GetColor((string)Serialized.Get(looks, "_colorBellyPropertyName"));
                    line += $", scale {model.transform.localScale.x:0.##}, colour ({belly.r:0.##}, {belly.g:0.##}, {belly.b:0.##})";
                }
            }
            // With no animals nothing is written.
            if (line.Length > 0)
            {
                output.WriteLine($"[Host] animals: {line}");
            }
        }
    }
}
