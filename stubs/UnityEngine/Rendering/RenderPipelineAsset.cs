// Stand-in for UnityEngine.Rendering.RenderPipelineAsset (Unity engine): the settings asset of a render pipeline.
namespace UnityEngine.Rendering
{
    public class RenderPipelineAsset : ScriptableObject
    {
    }
}
