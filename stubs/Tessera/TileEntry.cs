// Stand-in for Tessera.TileEntry (Tessera procedural generation asset): a tile a generator may place, with its weight.
using System;

namespace Tessera
{
    [Serializable]
    public class TileEntry
    {
        public TesseraTile tile;

        public float weight = 1f;
    }
}
