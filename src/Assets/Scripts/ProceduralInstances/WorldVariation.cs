/*
 * Builds one layout of a world by switching WorldVariationObject components on or off. Objects in
 * the always list are enabled, then each of six groups enables a random count of distinct objects
 * within its min/max range. All draws come from the passed random in a fixed order, so the same
 * random state gives the same layout. An editor entry point previews a layout from a clock-based
 * seed.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldVariation : MonoBehaviour
    {
        /// <summary>
        /// Each x/y pair is the inclusive minimum and maximum count for the randomObjects list with
        /// the same number, rounded to whole numbers when used.
        /// </summary>
        public Vector2 numberOfThoseObjects1;
        public Vector2 numberOfThoseObjects2;
        public Vector2 numberOfThoseObjects3;
        public Vector2 numberOfThoseObjects4;
        public Vector2 numberOfThoseObjects5;
        public Vector2 numberOfThoseObjects6;
        [Tooltip("Objects to enable every time")]
        public List<WorldVariationObject> objectsToEnableEveryTime = new List<WorldVariationObject>();
        public List<WorldVariationObject> randomObjects1 = new List<WorldVariationObject>();
        public List<WorldVariationObject> randomObjects2 = new List<WorldVariationObject>();
        public List<WorldVariationObject> randomObjects3 = new List<WorldVariationObject>();
        public List<WorldVariationObject> randomObjects4 = new List<WorldVariationObject>();
        public List<WorldVariationObject> randomObjects5 = new List<WorldVariationObject>();
        public List<WorldVariationObject> randomObjects6 = new List<WorldVariationObject>();

        /// <summary>
        /// Groups are processed 1 to 6 in order. Changing that order or adding draws changes every
        /// layout produced from a given seed.
        /// </summary>
        public void GenerateThisWorldVariation(ref Unity.Mathematics.Random seededRandom)
        {
            foreach (WorldVariationObject objectToEnable in objectsToEnableEveryTime)
            {
                objectToEnable.SetWorldRandomObjectStatus(true);
            }
            RandomizeObjectApparition(randomObjects1, numberOfThoseObjects1, ref seededRandom);
            RandomizeObjectApparition(randomObjects2, numberOfThoseObjects2, ref seededRandom);
            RandomizeObjectApparition(randomObjects3, numberOfThoseObjects3, ref seededRandom);
            RandomizeObjectApparition(randomObjects4, numberOfThoseObjects4, ref seededRandom);
            RandomizeObjectApparition(randomObjects5, numberOfThoseObjects5, ref seededRandom);
            RandomizeObjectApparition(randomObjects6, numberOfThoseObjects6, ref seededRandom);
        }

        /// <summary>
        /// Disables the whole group, draws a target count, then picks random indices and enables
        /// only objects not already enabled, so a repeat uses a draw but adds nothing to the count.
        /// For example, minMax (2,4) gives a target of 2, 3 or 4, because the +1 turns the
        /// exclusive upper bound into an inclusive one. At most 2000 picks are made.
        /// </summary>
        private void RandomizeObjectApparition(List<WorldVariationObject> worldRandomObjects, Vector2 minMax, ref Unity.Mathematics.Random seededRandom) {
            foreach (WorldVariationObject worldRandomObject in worldRandomObjects)
            {
               worldRandomObject.SetWorldRandomObjectStatus(false);
            }
            int nbObjectToCreate = 0;
            int nbObjectToCreateObjective = seededRandom.NextInt(Mathf.RoundToInt(minMax.x), Mathf.RoundToInt(minMax.y) + 1);
            for (int i = 0; i < 2000; i++) 
            {
                if (nbObjectToCreate >= nbObjectToCreateObjective) {
                    break;
                }
                WorldVariationObject pickedPossibilities = worldRandomObjects[seededRandom.NextInt(0, worldRandomObjects.Count)];
                if (!pickedPossibilities.GetIsEnabled())
                {
                    pickedPossibilities.SetWorldRandomObjectStatus(true);
                    nbObjectToCreate++;
                }
            }
        }

        public void GenerateThisWorldVariationEditor()
        {
            SetStatusAllWorldVariationFromScene(false);
            // Disables every WorldVariationObject in this scene, inactive ones included, then
            // seeds from the clock's ticks so each preview differs.
            Unity.Mathematics.Random seededRandom = new Unity.Mathematics.Random((uint)System.DateTime.Now.Ticks);
            GenerateThisWorldVariation(ref seededRandom);
        }
        
        private void SetStatusAllWorldVariationFromScene(bool enabled)
        {
            WorldVariationObject[] worldRandomObjects = FindObjectsByType<WorldVariationObject>(FindObjectsInactive.Include, FindObjectsSortMode.None); 
            foreach (WorldVariationObject worldRandomObject in worldRandomObjects)
            {
                if (worldRandomObject.gameObject.scene != this.gameObject.scene) {
                    continue;
                }
                worldRandomObject.SetWorldRandomObjectStatus(enabled);
            }
        }

        /// <summary>
        /// Rounds x, and rounds y then caps it at max; for example, (1.4, 7.6) with max 5 becomes
        /// (1, 5).
        /// </summary>
        private void RoundVector2(ref Vector2 vectorToRound, int max) 
        {
            vectorToRound.x = Mathf.RoundToInt(vectorToRound.x);
            vectorToRound.y = Mathf.Min(Mathf.RoundToInt(vectorToRound.y), max);
        }

        
    }
}
