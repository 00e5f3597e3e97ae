/*
 * Serializable position and rotation pair, rotation starting at identity.
 */
using System;
using UnityEngine;

namespace SpaceCraft
{
    [Serializable]
    public class PositionAndRotation
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
    }
}
