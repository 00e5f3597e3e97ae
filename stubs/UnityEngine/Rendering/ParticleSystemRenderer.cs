// Stand-in for UnityEngine.ParticleSystemRenderer (Unity engine): holds the mesh its particles would show.
namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh { get; set; }

        internal override Mesh RenderedMesh
        {
            get { return mesh; }
        }
    }
}
