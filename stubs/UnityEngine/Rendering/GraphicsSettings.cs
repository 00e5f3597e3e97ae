// Stand-in for UnityEngine.Rendering.GraphicsSettings (Unity engine): the project's render pipeline, which is URP.
using UnityEngine.Rendering.Universal;

namespace UnityEngine.Rendering
{
    public static class GraphicsSettings
    {
        private static RenderPipelineAsset s_pipeline;

        // The project's URP asset, made with its default settings the first time it is asked for.
        public static RenderPipelineAsset currentRenderPipeline
        {
            get
            {
                if (s_pipeline == null)
                {
                    s_pipeline = ScriptableObject.CreateInstance<UniversalRenderPipelineAsset>();
                    s_pipeline.name = "UniversalRenderPipelineAsset";
                }
                return s_pipeline;
            }
        }
    }
}
