// Host API of the stand-in engine (no Unity counterpart): the assets Resources.Load/LoadAll answer, registered by path, and the folder of resource files.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Unity's Resources folders hold assets by path ("Messages/Intro", no extension). Here the host registers
    /// objects under such paths (ScriptableObjects made with CreateInstance, prefabs from Objects.CreatePrefab);
    /// TextAssets also come from files in <see cref="Folder"/> (default: the Resources folder beside the code).
    /// </summary>
    public static class ResourceAssets
    {
        private static readonly List<(string path, Object asset)> _entries = new List<(string path, Object asset)>();
        private static string _folder;

        /// <summary>Folder of resource files (text files are loaded as TextAsset, named without extension).</summary>
        public static string Folder
        {
            get => _folder ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            set
            {
                _folder = value;
                Resources.ForgetLoadedFiles();
            }
        }

        internal static IReadOnlyList<(string path, Object asset)> Entries => _entries;

        /// <summary>Registers an asset under a Resources path; several assets may share a folder (LoadAll returns them in order).</summary>
        public static void Register(string path, Object asset)
        {
            if (asset == null)
            {
                throw new ArgumentNullException(nameof(asset));
            }
            string key = Normalize(path);
            if (asset.name.Length == 0)
            {
                asset.name = Path.GetFileName(key);
            }
            _entries.Add((key, asset));
        }

        /// <summary>Removes every registration and forgets loaded files.</summary>
        public static void Clear()
        {
            _entries.Clear();
            Resources.ForgetLoadedFiles();
        }

        internal static string Normalize(string path)
        {
            return (path ?? string.Empty).Replace('\\', '/').Trim('/');
        }
    }
}
