/*
 * Marks an object as a snap target and lists the identifiers it accepts. SnapPoint checks a match
 * through a linear search of that list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace SpaceCraft
{
    public class SnapReceiver : MonoBehaviour
    {
        public List<DataConfig.SnapsIdentifier> snapReceiverIdentifiers;

        /// <summary>
        /// True when any entry equals the given identifier, false for an empty list.
        /// </summary>
        public bool HasSnapIdentifier(DataConfig.SnapsIdentifier _idToSnap)
        {
            foreach (DataConfig.SnapsIdentifier snapReceiverIdentifier in snapReceiverIdentifiers)
            {
                if (snapReceiverIdentifier == _idToSnap)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
