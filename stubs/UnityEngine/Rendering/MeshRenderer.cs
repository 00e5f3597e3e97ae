// Stand-in for UnityEngine.MeshRenderer (Unity engine): renders its MeshFilter's mesh, which here means holding its values.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
