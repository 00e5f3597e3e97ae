// Stand-in for UnityEngine.TerrainLayer (Unity engine): a terrain paint layer holding its material values.
namespace UnityEngine
{
    public class TerrainLayer : Object
    {
        public Vector4 diffuseRemapMax { get; set; }

        public float metallic { get; set; }

        public float smoothness { get; set; }
    }
}
