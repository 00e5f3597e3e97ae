using System.IO;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The report's animals line: each animal in the world, where it stands, and its DNA sequence's hunger and growth.
    public static class AnimalReport
    {
        public static void Write(TextWriter output)
        {
            string line = "";
            foreach (AIAnimalStateController animal in Object.FindObjectsByType<AIAnimalStateController>(FindObjectsSortMode.None))
            {
                WorldObject sequence = animal.GetComponent<WorldObjectAssociated>().GetWorldObject();
                Vector3 position = animal.transform.position;
                line += (line.Length > 0 ? "; " : "") + $"{animal.name.Replace("(Clone)", "")} ({position.x:0.#}, {position.y:0.#}, {position.z:0.#}) "
                    + $"of #{sequence.GetId()}, hunger {sequence.GetHunger():0.#}, growth {sequence.GetGrowth():0.#}";
            }
            if (line.Length > 0)
            {
                output.WriteLine($"[Host] animals: {line}");
            }
        }
    }
}
