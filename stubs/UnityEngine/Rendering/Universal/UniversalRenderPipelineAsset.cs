// Stand-in for UnityEngine.Rendering.Universal.UniversalRenderPipelineAsset (Unity URP): the URP settings the game reads.
namespace UnityEngine.Rendering.Universal
{
    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        public GPUResidentDrawerMode gpuResidentDrawerMode { get; set; } = GPUResidentDrawerMode.Disabled;
    }
}
