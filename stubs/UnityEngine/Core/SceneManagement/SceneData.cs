// Stand-in helper for UnityEngine.SceneManagement (Unity engine): what the engine keeps about one scene (name, state, root objects).
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public SceneData(int handle, string name)
        {
            Handle = handle;
            Name = name;
        }

        public int Handle { get; }

        public string Name { get; }

        public bool IsLoaded { get; set; }

        public bool IsUnloaded { get; set; }

        public List<GameObject> Roots { get; } = new List<GameObject>();
    }
}
