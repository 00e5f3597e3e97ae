// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine): a handle on a loaded scene (name, load state, root objects).
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly int _handle;

        internal Scene(int handle)
        {
            _handle = handle;
        }

        internal int Handle => _handle;

        public string name => SceneManager.GetData(_handle)?.Name;

        public bool isLoaded
        {
            get
            {
                SceneData data = SceneManager.GetData(_handle);
                return data != null && data.IsLoaded && !data.IsUnloaded;
            }
        }

        public bool IsValid()
        {
            SceneData data = SceneManager.GetData(_handle);
            return data != null && !data.IsUnloaded;
        }

        public static bool operator ==(Scene lhs, Scene rhs)
        {
            return lhs._handle == rhs._handle;
        }

        public static bool operator !=(Scene lhs, Scene rhs)
        {
            return lhs._handle != rhs._handle;
        }

        public GameObject[] GetRootGameObjects()
        {
            SceneData data = SceneManager.GetData(_handle);
            // An unloaded scene gives an empty array here, unlike Unity, which throws an
            // ArgumentException for a scene that is not loaded.
            return data == null || data.IsUnloaded ? Array.Empty<GameObject>() : data.Roots.ToArray();
        }
    }
}
