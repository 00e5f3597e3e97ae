// Stand-in for UnityEngine.Mesh (Unity engine): a list of vertices, kept for bounds and counts.
namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public int vertexCount
        {
            get { return _vertices.Length; }
        }

        // Meshes made in code keep their data on the CPU side.
        public bool isReadable
        {
            get { return true; }
        }
    }
}
