// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn): Application,
// NetworkReachability, PlayerPrefs and Caching.
// Application.SetDataRoot(folder) (the stand-in's own setting) moves the folder that holds
// persistentDataPath (<root>/persistent), temporaryCachePath (<root>/cache) and dataPath
// (<root>/data); the default root is "UnityStandIn" under the user's local application data (or the
// current folder). PlayerPrefs live in <persistentDataPath>/PlayerPrefs.json, written on every change.
// Caching: WWW.LoadFromCacheOrDownload keeps its files in <temporaryCachePath>/Bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only two values exist here, unlike Unity, which also has ReachableViaCarrierDataNetwork.
    /// </summary>
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static partial class Application
    {
        static string root;

        public static void SetDataRoot(string folder)
        {
            root = Path.GetFullPath(folder);
            PlayerPrefs.Reset();
        }

        static string Root
        {
            get
            {
                if (root == null)
                {
                    var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    root = Path.Combine(string.IsNullOrEmpty(local) ? Directory.GetCurrentDirectory() : local, "UnityStandIn");
                }
                return root;
            }
        }

        static string Folder(string name)
        {
            var path = Path.Combine(Root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string persistentDataPath => Folder("persistent");
        public static string temporaryCachePath => Folder("cache");
        public static string dataPath => Path.Combine(Root, "data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;
        public static int loadedLevel => SceneManagement.SceneManager.GetActiveScene().buildIndex;

        public static bool isEditor => false;
        public static bool runInBackground { get; set; }
        public static string bundleIdentifier => "com.example.match3";
        public static string version => "1.0.0";
        /// <summary>
        /// This is a fixed value, unlike Unity, which reports the device's current connection.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// This only logs the URL, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Engine.Log("OpenURL: " + url);
        /// <summary>
        /// This only sets the flag that RunFrames checks, where Unity closes the player.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static partial class PlayerPrefs
    {
        partial class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                if (store == null)
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                return store;
            }
        }

        internal static void Reset() => store = null;

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));

        static void Remove(string key) { Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key); }

        /// <summary>
        /// Every setter writes the file at once, unlike Unity, which writes on Save or on quit.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        public static void DeleteKey(string key) { Remove(key); Save(); }
        public static void DeleteAll() { store = new Store(); Save(); }
    }

    public static partial class Caching
    {
        internal static string Folder => Path.Combine(Application.temporaryCachePath, "Bundles");

        public static bool ready => true;

        public static long spaceOccupied =>
            Directory.Exists(Folder) ? new DirectoryInfo(Folder).GetFiles().Sum(f => f.Length) : 0;

        /// <summary>
        /// This always reports success, unlike Unity, which gives false while the cache is in use.
        /// </summary>
        public static bool CleanCache()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            return true;
        }

        public static bool MarkAsUsed(string url, Hash128 hash) => File.Exists(WWW.CachePath(url, hash.ToString()));
    }
}
