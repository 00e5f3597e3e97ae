// Stand-in for UnityEngine.AnimatorCullingMode (Unity engine): when an off-screen Animator keeps animating.
namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }
}
