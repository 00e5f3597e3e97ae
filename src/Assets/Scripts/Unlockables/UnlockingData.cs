/*
 * Designer asset holding ten tiered lists of groups. UnlockingHandler draws a locked group from
 * the lowest tier that still has one, and any group in any tier is treated as needing a blueprint
 * to unlock.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "UnlockingData", menuName = "Planet Crafter/UnlockingData", order = 0)]
    public class UnlockingData : ScriptableObject
    {
        public List<GroupData> tier1GroupToUnlock;
        public List<GroupData> tier2GroupToUnlock;
        public List<GroupData> tier3GroupToUnlock;
        public List<GroupData> tier4GroupToUnlock;
        public List<GroupData> tier5GroupToUnlock;
        public List<GroupData> tier6GroupToUnlock;
        public List<GroupData> tier7GroupToUnlock;
        public List<GroupData> tier8GroupToUnlock;
        public List<GroupData> tier9GroupToUnlock;
        public List<GroupData> tier10GroupToUnlock;
    }
}
