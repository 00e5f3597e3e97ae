// Stand-in for UnityEngine.Rendering.GPUResidentDrawerMode (Unity engine): whether the GPU resident drawer is on.
namespace UnityEngine.Rendering
{
    public enum GPUResidentDrawerMode
    {
        Disabled = 0,
        InstancedDrawing = 1
    }
}
