// Stand-in for Tessera.TesseraTileInstance (Tessera procedural generation asset): one tile placed in one cell.
using UnityEngine;

namespace Tessera
{
    public class TesseraTileInstance
    {
        public TesseraTileInstance(TesseraTile tile, Vector3 localPosition, Quaternion localRotation)
        {
            Tile = tile;
            LocalPosition = localPosition;
            LocalRotation = localRotation;
        }

        public TesseraTile Tile { get; }

        /// <summary>Position relative to the generator.</summary>
        public Vector3 LocalPosition { get; }

        /// <summary>Rotation relative to the generator.</summary>
        public Quaternion LocalRotation { get; }
    }
}
