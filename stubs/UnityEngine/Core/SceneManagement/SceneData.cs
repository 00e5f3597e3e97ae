// Stand-in helper for UnityEngine.SceneManagement (Unity engine): what the engine keeps about one scene (name, state, root objects, the prefabs its builder made).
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

        // The prefabs its builder made: the scene's assets, destroyed when it unloads.
        public List<GameObject> Prefabs { get; } = new List<GameObject>();
    }
}
