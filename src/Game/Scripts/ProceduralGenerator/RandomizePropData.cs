/*
 * Holds weighted prop choices for one spot and picks at most one of them; a pick can make the next
 * draw on each spot listed in ignoreIfGenerated return nothing.
 */
using UnityEngine;
using Unity.Mathematics;
using System;

namespace SpaceCraft
{
    [ExecuteInEditMode]
    public class RandomizePropData : MonoBehaviour
    {
        public bool networkObjects;
        public bool noCountLimited;
        public RandomizePropData[] ignoreIfGenerated;

        public RandomData[] props;

        [NonSerialized] public bool ignore;

        [Serializable]
        public struct RandomData
        {
            public int chancePourcentage;
            public GameObject prop;
            public bool randomizeRotationY;
        }

        /// <summary>
        /// A spot flagged to ignore returns null once and clears its flag. Otherwise a draw from 0
        /// to 100 falls into inclusive cumulative ranges: with chances 30 and 50, values 0–30 pick
        /// the first prop, 31–80 the second and 81–100 nothing. A successful pick flags every
        /// listed spot to be skipped.
        /// </summary>
        public static RandomData? RetrieveRandomProp(RandomizePropData randomProp, ref Unity.Mathematics.Random random)
        {
            if (randomProp.ignore)
            {
                randomProp.ignore = false;
                return null;
            }

            int randomIndex = random.NextInt(0, 101);
            int previousMask = 0;
            foreach (var randomData in randomProp.props)
            {
                if (randomIndex >= previousMask && randomIndex <= previousMask + randomData.chancePourcentage)
                {
                    foreach (var ignore in randomProp.ignoreIfGenerated)
                    {
                        ignore.ignore = true;
                    }
                    return randomData;
                }
                previousMask += randomData.chancePourcentage;
            }

            return null;
        }
    }
}
