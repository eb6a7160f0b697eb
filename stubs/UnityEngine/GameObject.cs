// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn): GameObject.
// Every GameObject carries a RectTransform as its transform (UI and scene objects alike).
// An "asset" GameObject (a prefab template, or a scene root while it is being prepared) is never
// active in the hierarchy, so no message runs on it; Instantiate gives active copies.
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
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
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
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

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
                if (t.gameObject.GetComponent(typeof(T)) is Component c) return (T)(object)c;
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
            return null;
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
