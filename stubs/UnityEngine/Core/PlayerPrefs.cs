// Stand-in for UnityEngine.PlayerPrefs (Unity engine): small settings kept in PlayerPrefs.prefs (JSON) under Application.persistentDataPath, apart from the saves (*.json), written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.prefs";

        private static Store _store;
        private static string _storePath;

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Current().ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Store store = Current();
            store.floats.Remove(key);
            store.strings.Remove(key);
            store.ints[key] = value;
            // Every set writes the whole file at once, unlike Unity, which holds changes in memory
            // until PlayerPrefs.Save is called or the application quits.
            Save(store);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Current().floats.TryGetValue(key, out float value) ? value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Store store = Current();
            store.ints.Remove(key);
            store.strings.Remove(key);
            store.floats[key] = value;
            Save(store);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Current().strings.TryGetValue(key, out string value) ? value : defaultValue;
        }

        internal static void Forget()
        {
            _store = null;
            _storePath = null;
        }

        private static Store Current()
        {
            string path = Path.Combine(Application.persistentDataPath, FileName);
            if (_store == null || _storePath != path)
            {
                _store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                _storePath = path;
            }
            return _store;
        }

        private static void Save(Store store)
        {
            File.WriteAllText(_storePath, JsonConvert.SerializeObject(store, Formatting.Indented));
        }

        private sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }
    }
}
