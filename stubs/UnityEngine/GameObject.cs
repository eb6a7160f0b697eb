// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn): GameObject.
// Every GameObject carries a RectTransform as its transform (UI and scene objects alike).
// An "asset" GameObject (a prefab template, or a scene root while it is being prepared) is never
// active in the hierarchy, so no message runs on it; Instantiate gives active copies.
// Scene and prefab stand-ins (their roots, the placeholders made under them and clones of those)
// are "scene parts": there GetComponent of a concrete component that finds none adds a blank one,
// kept from then on, as the real scene would hold it (a game class prepared like a prefab root).
// GameObject.Find of a plain name that finds nothing gives a blank part of the current scene's
// root, made as Transform.Find makes one; a path gives null.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool isAsset;
        internal bool keep;        // DontDestroyOnLoad
        internal bool scenePart;
        internal bool holder;      // a blank parent that the stand-in made for one part
        internal bool activeState; // activeInHierarchy as last announced with Awake/OnEnable/OnDisable
        readonly Transform tr;

        public GameObject(string name) : this(name, false) { }
        GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            tr = new RectTransform();
            tr.go = this;
            components.Add(tr);
            Engine.gameObjects.Add(this);
            activeState = activeInHierarchy;
        }
        internal static GameObject CreateAsset(string name) => new GameObject(name, true);

        // A blank scene part under parent, and a blank parent for the part called name.
        internal static GameObject ScenePart(string name, Transform parent)
        {
            var go = new GameObject(name) { scenePart = true };
            go.transform.SetParent(parent, false);
            return go;
        }
        internal static Transform Holder(string name, Transform parent)
        {
            var go = ScenePart(name + "Root", parent);
            go.holder = true;
            return go.transform;
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf => selfActive;
        public bool activeInHierarchy => !destroyed && selfActive && (tr.parent == null ? !isAsset : tr.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            RefreshActivation();
        }

        // Sends Awake/OnEnable or OnDisable through this subtree where activeInHierarchy changed.
        internal void RefreshActivation()
        {
            if (destroyed) return;
            bool now = activeInHierarchy;
            if (now != activeState)
            {
                activeState = now;
                foreach (var c in components.ToArray())
                {
                    if (now) c.Activate(); else c.Deactivate();
                    if (activeState != now) break; // a message changed it again
                }
            }
            foreach (var child in tr.children.ToArray()) child.gameObject.RefreshActivation();
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = AddComponentRaw(type);
            if (activeState) c.Activate();
            return c;
        }

        // Adds the component (and those its [RequireComponent] names) without any message.
        internal Component AddComponentRaw(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && Existing(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            // Unity's serializer gives a new component's empty serialized arrays and lists.
            if (type.Assembly != typeof(Object).Assembly)
                for (var t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                    foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && f.GetValue(c) == null
                            && (f.FieldType.IsArray && f.FieldType.GetArrayRank() == 1 || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                            f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            var found = Existing(type);
            if (found != null || !scenePart || destroyed || type.IsAbstract || !typeof(Component).IsAssignableFrom(type)
                || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return found;
            found = AddComponentRaw(type);
            if (type.Assembly != typeof(Object).Assembly) Assets.Prepare(found, Assets.Depth);
            if (activeState) found.Activate();
            return found;
        }

        internal Component Existing(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect(typeof(T), includeInactive).Cast<T>().ToArray();

        // Active as in the hierarchy, but a template (asset) counts as active here.
        bool ActiveForSearch => selfActive && (tr.parent == null || tr.parent.gameObject.ActiveForSearch);

        IEnumerable<Component> Collect(Type type, bool includeInactive)
        {
            if (!includeInactive && !ActiveForSearch) yield break;
            foreach (var c in components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (var child in tr.children.ToArray())
                foreach (var c in child.gameObject.Collect(type, includeInactive)) yield return c;
        }

        public T GetComponentInParent<T>()
        {
            for (var t = tr; t != null; t = t.parent)
                if (t.gameObject.Existing(typeof(T)) is Component c) return (T)(object)c;
            return default;
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.gameObjects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (go.name == name || name.Contains('/') && go.PathMatches(name)) return go;
            }
            var root = SceneManagement.SceneManager.root;
            if (name.Contains('/') || root == null) return null;
            return root.transform.Find(name).gameObject;
        }

        bool PathMatches(string path)
        {
            var parts = path.Trim('/').Split('/');
            var t = tr;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return !path.StartsWith("/") || t == null;
        }

        public static GameObject FindWithTag(string tag) => Engine.gameObjects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);

        // ---- destroy ----
        internal void DestroyTree(bool detach)
        {
            if (destroyed) return;
            foreach (var child in tr.children.ToArray()) child.gameObject.DestroyTree(false);
            foreach (var c in components.ToArray()) c.DestroyComponent();
            destroyed = true;
            activeState = false;
            Engine.gameObjects.Remove(this);
            if (detach && tr.parent != null) tr.parent.children.Remove(tr);
        }
    }
}
