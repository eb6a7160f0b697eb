// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn): Resources,
// TextAsset, AssetBundle, AssetBundleRequest, AssetBundleManifest and Hash128, and the prefab
// stand-in.
// Prefab stand-in: loading ".../Name" as a GameObject gives a template GameObject named Name carrying
// the game's component class called Name (if there is one), or the class that the stand-in's own
// Resources.RegisterPrefabRoot names for Name. Its [SerializeField] and public fields holding a
// GameObject or a Component get a blank GameObject named after the field (with that component),
// each under its own blank parent "<field>Root", three levels deep; null arrays become empty arrays
// and null lists new lists. Scene roots are prepared the same way. Sprites, textures, clips,
// materials... are blank placeholders; a TextAsset from Resources is null. LoadAll gives a
// placeholder for each file in that folder of the folder set with the stand-in's own
// Resources.SetFolder (the built-in assets the project ships, as empty files), none without it.
// Asset bundle: a zip archive; an asset's name is its entry's file name without extension
// (case-insensitive; the full entry name works too). Entries load as TextAsset, other types as
// placeholders named after the asset. The manifest bundle holds an entry "AssetBundleManifest"
// (or "AssetBundleManifest.json") with
//   {"bundles": {"<bundleName>": {"hash": "<32 hex chars>", "dependencies": ["<name>", ...]}, ...}}
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        internal static readonly Dictionary<string, Type> prefabRoots = new Dictionary<string, Type>();
        static string folder;

        public static void RegisterPrefabRoot(string prefabName, Type rootClass) => prefabRoots[prefabName] = rootClass;
        public static void SetFolder(string path) => folder = path;

        public static Object Load(string path) => Load(path, typeof(GameObject));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (type == typeof(Object)) type = typeof(GameObject);
            if (!loaded.TryGetValue((path, type), out var asset) || asset == null)
                loaded[(path, type)] = asset = Assets.Make(path.TrimEnd('/').Split('/').Last(), type);
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = folder == null ? null : Path.Combine(folder, path);
            if (dir == null || !Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load<T>(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f))).ToArray();
        }
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
        internal static void Reset() => loaded.Clear();
    }

    // Builds placeholders and prefab (or scene) stand-ins.
    internal static partial class Assets
    {
        internal const int Depth = 3;
        static Dictionary<string, Type> gameTypes;
        static int assemblyCount;

        internal static Object Make(string name, Type type)
        {
            if (type == typeof(GameObject)) return Prefab(name);
            if (typeof(Component).IsAssignableFrom(type)) return Prefab(name).GetComponent(type);
            if (type == typeof(TextAsset) || type == typeof(AssetBundleManifest) || type.IsAbstract) return null;
            var placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = name;
            return placeholder;
        }

        internal static GameObject Prefab(string name) => Build(name, Resources.prefabRoots.TryGetValue(name, out var root) ? root : GameType(name));

        // The game's (non-UnityEngine) component class with this simple name (any case, as asset paths), or null.
        internal static Type GameType(string name)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (gameTypes == null || assemblies.Length != assemblyCount)
            {
                gameTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                assemblyCount = assemblies.Length;
                foreach (var asm in assemblies)
                {
                    if (asm == typeof(Object).Assembly || asm.IsDynamic) continue;
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                        if (!t.IsAbstract && !t.ContainsGenericParameters && typeof(Component).IsAssignableFrom(t)) gameTypes.TryAdd(t.Name, t);
                }
            }
            return gameTypes.TryGetValue(name, out var found) ? found : null;
        }

        // A template GameObject (an asset: no message runs) with rootClass added and its fields prepared.
        internal static GameObject Build(string name, Type rootClass)
        {
            var go = GameObject.CreateAsset(name);
            go.scenePart = true;
            if (rootClass != null) go.AddComponentRaw(rootClass);
            foreach (var c in go.components.ToArray()) Prepare(c, Depth);
            return go;
        }

        internal static void Prepare(Component c, int depth)
        {
            if (depth <= 0) return;
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    var ft = f.FieldType;
                    // Arrays and lists come empty, as the prefab's data replaces a field's initializer.
                    if (ft.IsArray && ft.GetArrayRank() == 1) { f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
                    if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { f.SetValue(c, Activator.CreateInstance(ft)); continue; }
                    if (f.GetValue(c) != null) continue;
                    if (typeof(Events.UnityEvent).IsAssignableFrom(ft) || ft == typeof(AnimationCurve)) { f.SetValue(c, Activator.CreateInstance(ft)); continue; }
                    if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract
                             && ft != typeof(Component) && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour))
                    {
                        var child = GameObject.ScenePart(f.Name, GameObject.Holder(f.Name, c.transform));
                        if (ft == typeof(GameObject)) { f.SetValue(c, child); continue; }
                        var comp = child.AddComponentRaw(ft);
                        f.SetValue(c, comp);
                        Prepare(comp, depth - 1);
                    }
                }
        }
    }

    public partial class TextAsset : Object
    {
        internal TextAsset(string name, byte[] data) { this.name = name; bytes = data; }
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
    }

    public partial class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();

        internal static AssetBundle FromBytes(byte[] data, string name)
        {
            var bundle = new AssetBundle { name = name };
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                    foreach (var e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        using (var s = e.Open()) using (var m = new MemoryStream()) { s.CopyTo(m); bundle.entries[e.FullName] = m.ToArray(); }
                    }
            }
            catch (InvalidDataException) { return null; }
            return bundle;
        }

        string Entry(string assetName)
        {
            foreach (var key in entries.Keys)
                if (key.Equals(assetName, StringComparison.OrdinalIgnoreCase) ||
                    Path.GetFileNameWithoutExtension(key).Equals(assetName, StringComparison.OrdinalIgnoreCase)) return key;
            return null;
        }

        public string[] GetAllAssetNames() => entries.Keys.ToArray();

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type)
        {
            var key = Entry(name);
            if (key == null) return null;
            var assetName = Path.GetFileNameWithoutExtension(key);
            if (type == typeof(AssetBundleManifest)) return AssetBundleManifest.Parse(entries[key]);
            if (type == typeof(TextAsset) || type == typeof(Object)) return new TextAsset(assetName, entries[key]);
            return Assets.Make(assetName, type);
        }

        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            var asset = LoadAsset<T>(name);
            return asset == null ? new T[0] : new[] { asset };
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            var asset = LoadAsset<T>(name);
            return new AssetBundleRequest { isDone = true, asset = asset };
        }

        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }

    public partial class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public partial class AssetBundleManifest : Object
    {
        readonly Dictionary<string, (Hash128 hash, string[] deps)> bundles = new Dictionary<string, (Hash128, string[])>();

        internal static AssetBundleManifest Parse(byte[] json)
        {
            var manifest = new AssetBundleManifest { name = "AssetBundleManifest" };
            using (var doc = JsonDocument.Parse(json))
                foreach (var b in doc.RootElement.GetProperty("bundles").EnumerateObject())
                {
                    var hash = b.Value.TryGetProperty("hash", out var h) ? Hash128.Parse(h.GetString()) : default;
                    var deps = b.Value.TryGetProperty("dependencies", out var d) ? d.EnumerateArray().Select(x => x.GetString()).ToArray() : new string[0];
                    manifest.bundles[b.Name] = (hash, deps);
                }
            return manifest;
        }

        public string[] GetAllAssetBundles() => bundles.Keys.ToArray();
        public Hash128 GetAssetBundleHash(string assetBundleName) => bundles.TryGetValue(assetBundleName, out var b) ? b.hash : default;
        public string[] GetDirectDependencies(string assetBundleName) => bundles.TryGetValue(assetBundleName, out var b) ? b.deps.ToArray() : new string[0];

        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var todo = new Queue<string>(GetDirectDependencies(assetBundleName));
            while (todo.Count > 0)
            {
                var d = todo.Dequeue();
                if (all.Contains(d) || d == assetBundleName) continue;
                all.Add(d);
                foreach (var n in GetDirectDependencies(d)) todo.Enqueue(n);
            }
            return all.ToArray();
        }
    }

    public partial struct Hash128
    {
        readonly ulong high, low;
        Hash128(ulong high, ulong low) { this.high = high; this.low = low; }

        public static Hash128 Parse(string hashString)
        {
            var s = (hashString ?? "").Trim().PadRight(32, '0');
            if (s.Length != 32 || !ulong.TryParse(s.Substring(0, 16), System.Globalization.NumberStyles.HexNumber, null, out var h)
                || !ulong.TryParse(s.Substring(16), System.Globalization.NumberStyles.HexNumber, null, out var l)) return default;
            return new Hash128(h, l);
        }

        public override string ToString() => high.ToString("x16") + low.ToString("x16");
    }
}
