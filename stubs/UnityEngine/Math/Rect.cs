// Stand-in for UnityEngine.Rect (Unity engine): the members the game calls.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Rect : IEquatable<Rect>
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public Rect(Vector2 position, Vector2 size)
        {
            _x = position.x;
            _y = position.y;
            _width = size.x;
            _height = size.y;
        }

        /// <summary>
        /// Unity returns x here, and y + height for yMax, even when the size is negative, and its
        /// Contains(Vector2) uses those edges; this stub takes the lower or upper edge instead.
        /// </summary>
        public float xMin => Math.Min(_x, _x + _width);

        public float yMax => Math.Max(_y, _y + _height);

        public float width
        {
            get => _width;
            set => _width = value;
        }

        public float height
        {
            get => _height;
            set => _height = value;
        }

        // Inside when within [x, x + width) and [y, y + height), whichever way the size points.
        public bool Contains(Vector2 point)
        {
            float xMin = Math.Min(_x, _x + _width);
            float xMax = Math.Max(_x, _x + _width);
            float yMin = Math.Min(_y, _y + _height);
            float yMax = Math.Max(_y, _y + _height);
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Equals(Rect other)
        {
            return _x.Equals(other._x) && _y.Equals(other._y) && _width.Equals(other._width) && _height.Equals(other._height);
        }

        public override bool Equals(object other)
        {
            return other is Rect rect && Equals(rect);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(_x, _y, _width, _height);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _x, _y, _width, _height);
        }
    }
}
