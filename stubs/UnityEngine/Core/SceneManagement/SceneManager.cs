// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): loads a scene by running the builder the host registered under its name.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly List<SceneData> _loaded = new List<SceneData>();
        private static readonly Dictionary<int, SceneData> _byHandle = new Dictionary<int, SceneData>();
        private static readonly Dictionary<string, Action<Scene>> _builders = new Dictionary<string, Action<Scene>>(StringComparer.Ordinal);
        private static readonly List<(string name, LoadSceneMode mode, bool unload, AsyncOperation operation)> _pending =
            new List<(string name, LoadSceneMode mode, bool unload, AsyncOperation operation)>();
        private static readonly Stack<int> _creationTargets = new Stack<int>();
        private static SceneData _active;
        private static SceneData _dontDestroyOnLoad;
        private static SceneData _building;
        private static int _lastHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCount => _loaded.Count;

        public static Scene GetActiveScene()
        {
            return new Scene(ActiveData().Handle);
        }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= _loaded.Count)
            {
                throw new ArgumentException("Invalid scene index: " + index);
            }
            return new Scene(_loaded[index].Handle);
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData data in _loaded)
            {
                if (data.Name == name)
                {
                    return new Scene(data.Handle);
                }
            }
            return new Scene(0);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            QueueLoad(sceneName, mode, null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation operation = new AsyncOperation();
            return QueueLoad(sceneName, mode, operation) ? operation : null;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options)
        {
            // options is ignored, and the last loaded scene can be queued for unloading too, after
            // which GetActiveScene creates an empty unnamed scene; Unity refuses to unload the
            // last loaded scene.
            if (GetSceneByName(sceneName).Handle == 0)
            {
                Debug.LogError("Scene to unload is invalid: " + sceneName);
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            _pending.Add((sceneName, LoadSceneMode.Additive, true, operation));
            return operation;
        }

        internal static void RegisterBuilder(string sceneName, Action<Scene> builder)
        {
            _builders[sceneName] = builder;
        }

        internal static bool HasBuilder(string sceneName)
        {
            return sceneName != null && _builders.ContainsKey(sceneName);
        }

        internal static int PendingCount => _pending.Count;

        internal static SceneData GetData(int handle)
        {
            return handle != 0 && _byHandle.TryGetValue(handle, out SceneData data) ? data : null;
        }

        internal static bool IsSceneLoaded(int handle)
        {
            SceneData data = GetData(handle);
            return data != null && !data.IsUnloaded;
        }

        internal static IEnumerable<SceneData> LiveScenes()
        {
            foreach (SceneData data in _loaded.ToArray())
            {
                yield return data;
            }
            if (_dontDestroyOnLoad != null)
            {
                yield return _dontDestroyOnLoad;
            }
        }

        internal static int CreationTargetHandle()
        {
            return _creationTargets.Count > 0 ? _creationTargets.Peek() : ActiveData().Handle;
        }

        internal static void PushCreationTarget(int handle)
        {
            _creationTargets.Push(handle);
        }

        internal static void PopCreationTarget()
        {
            _creationTargets.Pop();
        }

        internal static void NotePrefab(GameObject prefab)
        {
            _building?.Prefabs.Add(prefab);
        }

        internal static void AddRoot(GameObject gameObject)
        {
            SceneData data = GetData(gameObject._sceneHandle);
            if (data != null && !data.Roots.Contains(gameObject))
            {
                data.Roots.Add(gameObject);
            }
        }

        internal static void RemoveRoot(GameObject gameObject)
        {
            GetData(gameObject._sceneHandle)?.Roots.Remove(gameObject);
        }

        internal static int GetRootIndex(GameObject gameObject)
        {
            SceneData data = GetData(gameObject._sceneHandle);
            return data == null ? 0 : Math.Max(0, data.Roots.IndexOf(gameObject));
        }

        internal static void SetRootIndex(GameObject gameObject, int index)
        {
            SceneData data = GetData(gameObject._sceneHandle);
            if (data != null && data.Roots.Remove(gameObject))
            {
                data.Roots.Insert(Math.Max(0, Math.Min(index, data.Roots.Count)), gameObject);
            }
        }

        internal static void MoveToDontDestroyOnLoad(GameObject gameObject)
        {
            if (gameObject._sceneHandle == 0)
            {
                return;
            }
            if (_dontDestroyOnLoad == null)
            {
                _dontDestroyOnLoad = NewScene("DontDestroyOnLoad");
                _dontDestroyOnLoad.IsLoaded = true;
            }
            RemoveRoot(gameObject);
            gameObject.transform.SetSceneHandle(_dontDestroyOnLoad.Handle);
            AddRoot(gameObject);
        }

        /// <summary>Carries out the queued loads and unloads, in order (ones queued meanwhile wait for the next call).</summary>
        internal static void ProcessPending()
        {
            List<(string name, LoadSceneMode mode, bool unload, AsyncOperation operation)> batch =
                new List<(string name, LoadSceneMode mode, bool unload, AsyncOperation operation)>(_pending);
            _pending.Clear();
            foreach ((string name, LoadSceneMode mode, bool unload, AsyncOperation operation) request in batch)
            {
                if (request.unload)
                {
                    SceneData data = null;
                    foreach (SceneData loaded in _loaded)
                    {
                        if (loaded.Name == request.name)
                        {
                            data = loaded;
                            break;
                        }
                    }
                    if (data != null)
                    {
                        Unload(data);
                    }
                    request.operation?.Complete();
                }
                else
                {
                    Load(request.name, request.mode);
                    request.operation?.Complete();
                }
            }
        }

        /// <summary>Unloads every scene, the DontDestroyOnLoad one too (destroying their objects), and forgets the queue.</summary>
        internal static void UnloadAll()
        {
            _pending.Clear();
            _creationTargets.Clear();
            foreach (SceneData data in _loaded.ToArray())
            {
                Unload(data);
            }
            if (_dontDestroyOnLoad != null)
            {
                Unload(_dontDestroyOnLoad);
                _dontDestroyOnLoad = null;
            }
            _byHandle.Clear();
            _active = null;
        }

        internal static void ClearBuilders()
        {
            _builders.Clear();
        }

        private static bool QueueLoad(string sceneName, LoadSceneMode mode, AsyncOperation operation)
        {
            if (!HasBuilder(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            _pending.Add((sceneName, mode, false, operation));
            return true;
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in _loaded.ToArray())
                {
                    Unload(old);
                }
            }
            SceneData data = NewScene(sceneName);
            _loaded.Add(data);
            if (mode == LoadSceneMode.Single || _active == null)
            {
                _active = data;
            }
            Scene scene = new Scene(data.Handle);
            Objects.BeginBatch();
            _creationTargets.Push(data.Handle);
            SceneData outer = _building;
            _building = data;
            try
            {
                _builders[sceneName](scene);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                _building = outer;
                _creationTargets.Pop();
                data.IsLoaded = true;
                Objects.EndBatch();
            }
            sceneLoaded?.Invoke(scene, mode);
        }

        private static void Unload(SceneData data)
        {
            data.IsLoaded = false;
            foreach (GameObject root in data.Roots.ToArray())
            {
                Objects.DestroyNow(root);
            }
            data.Roots.Clear();
            foreach (GameObject prefab in data.Prefabs)
            {
                Objects.DestroyNow(prefab);
            }
            data.Prefabs.Clear();
            data.IsUnloaded = true;
            _loaded.Remove(data);
            if (_active == data)
            {
                _active = _loaded.Count > 0 ? _loaded[0] : null;
            }
            if (data != _dontDestroyOnLoad)
            {
                sceneUnloaded?.Invoke(new Scene(data.Handle));
            }
        }

        private static SceneData ActiveData()
        {
            if (_active == null)
            {
                _active = NewScene(string.Empty);
                _active.IsLoaded = true;
                _loaded.Add(_active);
            }
            return _active;
        }

        private static SceneData NewScene(string name)
        {
            SceneData data = new SceneData(++_lastHandle, name);
            _byHandle[data.Handle] = data;
            return data;
        }
    }
}
