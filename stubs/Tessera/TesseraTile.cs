// Stand-in for Tessera.TesseraTile (Tessera procedural generation asset): marks a GameObject (prefab) as a placeable tile.
using UnityEngine;

namespace Tessera
{
    public class TesseraTile : MonoBehaviour
    {
    }
}
