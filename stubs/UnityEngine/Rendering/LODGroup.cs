// Stand-in for UnityEngine.LODGroup (Unity engine): groups renderers by level of detail; there is no view to pick a level for.
namespace UnityEngine
{
    public class LODGroup : Component
    {
    }
}
