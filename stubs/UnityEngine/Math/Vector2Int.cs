// Stand-in for UnityEngine.Vector2Int (Unity engine): the members the game calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, there is no (x, y) constructor here, so x and y are set after new
    /// Vector2Int().
    /// </summary>
    public struct Vector2Int : IEquatable<Vector2Int>
    {
        public int x;
        public int y;

        public bool Equals(Vector2Int other)
        {
            return x == other.x && y == other.y;
        }

        public override bool Equals(object other)
        {
            return other is Vector2Int vector && Equals(vector);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }
}
