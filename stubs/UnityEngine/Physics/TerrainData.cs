// Stand-in for UnityEngine.TerrainData (Unity engine): a height field (normalized heights, rows along z) and its layers.
namespace UnityEngine
{
    public class TerrainData : Object
    {
        private float[,] _heights = new float[33, 33];
        private Vector3 _size = new Vector3(1000f, 600f, 1000f);

        public Vector3 size
        {
            get { return _size; }
            set { _size = value; }
        }

        public TerrainLayer[] terrainLayers { get; set; } = new TerrainLayer[0];

        public int heightmapResolution
        {
            get { return _heights.GetLength(0); }
            set
            {
                // Any value from 2 up is taken as given and the heights are cleared; Unity accepts
                // only powers of two plus one from 33 to 4097.
                int resolution = System.Math.Max(value, 2);
                _heights = new float[resolution, resolution];
            }
        }

        public Bounds bounds
        {
            get
            {
                float maxHeight = 0f;
                foreach (float h in _heights)
                {
                    maxHeight = System.Math.Max(maxHeight, h);
                }
                return ShapeMath.MinMax(new Vector3(0f, 0f, 0f), new Vector3(_size.x, maxHeight * _size.y, _size.z));
            }
        }

        // heights[y, x]: y is the row along z, normalized 0..1 of size.y.
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            int resolution = heightmapResolution;
            for (int y = 0; y < heights.GetLength(0); y++)
            {
                for (int x = 0; x < heights.GetLength(1); x++)
                {
                    int ty = yBase + y;
                    int tx = xBase + x;
                    // Samples that fall outside the heightmap are skipped here; Unity rejects such
                    // a call with an exception.
                    if (ty >= 0 && ty < resolution && tx >= 0 && tx < resolution)
                    {
                        _heights[ty, tx] = ShapeMath.Clamp(heights[y, x], 0f, 1f);
                    }
                }
            }
        }

        // Height in world units at a heightmap sample.
        public float GetHeight(int x, int y)
        {
            int last = heightmapResolution - 1;
            x = x < 0 ? 0 : (x > last ? last : x);
            y = y < 0 ? 0 : (y > last ? last : y);
            return _heights[y, x] * _size.y;
        }

        // Bilinear height in world units at normalized coordinates (x along the terrain's x, y along its z).
        public float GetInterpolatedHeight(float x, float y)
        {
            int last = heightmapResolution - 1;
            float fx = ShapeMath.Clamp(x, 0f, 1f) * last;
            float fy = ShapeMath.Clamp(y, 0f, 1f) * last;
            int x0 = System.Math.Min((int)fx, last - 1);
            int y0 = System.Math.Min((int)fy, last - 1);
            float tx = fx - x0;
            float ty = fy - y0;
            float h0 = GetHeight(x0, y0) * (1f - tx) + GetHeight(x0 + 1, y0) * tx;
            float h1 = GetHeight(x0, y0 + 1) * (1f - tx) + GetHeight(x0 + 1, y0 + 1) * tx;
            return h0 * (1f - ty) + h1 * ty;
        }
    }
}
