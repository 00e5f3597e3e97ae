// Stand-in for Unity.Mathematics.quaternion (Unity Mathematics package): the members the game calls.
using UnityEngine;

namespace Unity.Mathematics
{
    /// <summary>
    /// Only identity and conversion to UnityEngine.Quaternion exist here, and the components are
    /// private.
    /// </summary>
    public struct quaternion
    {
        private float _x;
        private float _y;
        private float _z;
        private float _w;

        private quaternion(float x, float y, float z, float w)
        {
            _x = x;
            _y = y;
            _z = z;
            _w = w;
        }

        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);

        public static implicit operator Quaternion(quaternion q)
        {
            return new Quaternion(q._x, q._y, q._z, q._w);
        }
    }
}
