// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn): SceneManager.
// A scene stand-in is a GameObject named after the scene carrying the scene's root class (from the
// table the start program fills with the stand-in's own SceneManager.RegisterSceneRoot; an
// unregistered scene gets an empty root), prepared like a prefab stand-in before its Awake.
// When the load happens: LoadScene called during a frame loads at the end of that frame (after
// LateUpdate), as Unity does; called outside a frame (the start program, a test) it loads at once.
// A load first destroys every root object not kept by DontDestroyOnLoad. The build index is the
// scene's position in the table (-1 if not registered). Engine.OnSceneLoaded is called after.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static partial class SceneManager
    {
        static readonly List<(string name, Type root)> table = new List<(string, Type)>();
        static readonly List<string> pending = new List<string>();
        static Scene active = new Scene { name = "", buildIndex = -1 };
        internal static GameObject root;

        public static void RegisterSceneRoot(string sceneName, Type rootClass)
        {
            table.RemoveAll(e => e.name == sceneName);
            table.Add((sceneName, rootClass));
        }

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            if (Engine.InFrame) pending.Add(sceneName);
            else Load(sceneName);
        }

        internal static void LoadPending()
        {
            var list = pending.ToArray();
            pending.Clear();
            foreach (var name in list) Load(name);
        }

        internal static void Reset()
        {
            pending.Clear();
            active = new Scene { name = "", buildIndex = -1 };
            root = null;
        }

        static void Load(string sceneName)
        {
            int index = table.FindIndex(e => e.name == sceneName);
            foreach (var go in Engine.gameObjects.ToArray())
                if (!go.destroyed && !go.isAsset && !go.keep && go.transform.parent == null) Object.DestroyNow(go);
            active = new Scene { name = sceneName, buildIndex = index };
            root = Assets.Build(sceneName, index >= 0 ? table[index].root : null);
            root.isAsset = false;
            root.RefreshActivation();
            Engine.OnSceneLoaded?.Invoke(sceneName);
        }
    }
}
