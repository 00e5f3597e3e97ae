// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine): a renderer holding its own mesh.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        internal override Mesh RenderedMesh
        {
            get { return sharedMesh; }
        }
    }
}
