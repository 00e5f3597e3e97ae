// Stand-in for UnityEngine.Rendering.LightProbeUsage (Unity engine): how a renderer samples light probes.
namespace UnityEngine.Rendering
{
    /// <summary>
    /// Unity also has CustomProvided, which this stub lacks.
    /// </summary>
    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1,
        UseProxyVolume = 2
    }
}
