// Stand-in for UnityEngine.Resources (Unity engine): finds the assets the host registered (StandIn.ResourceAssets) or text files shipped in the Resources folder beside the code.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, TextAsset> _loadedFiles = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);

        public static T Load<T>(string path) where T : Object
        {
            string key = ResourceAssets.Normalize(path);
            foreach ((string path, Object asset) entry in ResourceAssets.Entries)
            {
                if (string.Equals(entry.path, key, StringComparison.OrdinalIgnoreCase) && entry.asset is T found && found)
                {
                    return found;
                }
            }
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            string directory = Path.Combine(ResourceAssets.Folder, Path.GetDirectoryName(key) ?? string.Empty);
            string fileName = Path.GetFileName(key);
            if (fileName.Length == 0 || !Directory.Exists(directory))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(directory))
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(file), fileName, StringComparison.OrdinalIgnoreCase))
                {
                    return LoadFile(file) as T;
                }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = ResourceAssets.Normalize(path);
            List<T> results = new List<T>();
            foreach ((string path, Object asset) entry in ResourceAssets.Entries)
            {
                if (IsInFolder(entry.path, folder) && entry.asset is T found && found)
                {
                    results.Add(found);
                }
            }
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                string directory = Path.Combine(ResourceAssets.Folder, folder);
                if (Directory.Exists(directory))
                {
                    string[] files = Directory.GetFiles(directory, "*", SearchOption.AllDirectories);
                    Array.Sort(files, StringComparer.Ordinal);
                    foreach (string file in files)
                    {
                        if (LoadFile(file) is T text)
                        {
                            results.Add(text);
                        }
                    }
                }
            }
            return results.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is freed here and the operation is already done when returned, TextAssets
            // cached in _loadedFiles included, whereas Unity unloads unreferenced assets and
            // finishes the operation asynchronously.
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        internal static void ForgetLoadedFiles()
        {
            _loadedFiles.Clear();
        }

        private static bool IsInFolder(string assetPath, string folder)
        {
            if (folder.Length == 0)
            {
                return true;
            }
            return assetPath.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase) || string.Equals(assetPath, folder, StringComparison.OrdinalIgnoreCase);
        }

        private static TextAsset LoadFile(string file)
        {
            string fullPath = Path.GetFullPath(file);
            if (!_loadedFiles.TryGetValue(fullPath, out TextAsset asset))
            {
                asset = new TextAsset(File.ReadAllText(fullPath));
                asset.name = Path.GetFileNameWithoutExtension(fullPath);
                _loadedFiles[fullPath] = asset;
            }
            return asset;
        }
    }
}
