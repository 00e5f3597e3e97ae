// Stand-in for UnityEngine.FindObjectsInactive (Unity engine): whether Find* looks at objects on inactive GameObjects.
namespace UnityEngine
{
    public enum FindObjectsInactive
    {
        Exclude = 0,
        Include = 1
    }
}
