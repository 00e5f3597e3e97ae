// Stand-in for UnityEngine.MeshFilter (Unity engine): holds the mesh a MeshRenderer shows.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        private Mesh _sharedMesh;
        private bool _ownsMesh;

        public Mesh sharedMesh
        {
            get { return _sharedMesh; }
            set
            {
                _sharedMesh = value;
                _ownsMesh = false;
            }
        }

        // The filter's own copy of the shared mesh, made the first time it is asked for.
        public Mesh mesh
        {
            get
            {
                if (_sharedMesh != null && !_ownsMesh)
                {
                    // Only the vertices are copied here, while Unity duplicates the whole mesh.
                    Mesh copy = new Mesh();
                    copy.name = _sharedMesh.name + " Instance";
                    copy.vertices = _sharedMesh.vertices;
                    _sharedMesh = copy;
                    _ownsMesh = true;
                }
                return _sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }
}
