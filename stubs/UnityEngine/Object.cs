// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn): UnityEngine.Object,
// with Instantiate (clones a hierarchy), Destroy, DontDestroyOnLoad and FindObjectOfType(s).
// A destroyed object compares equal to null and converts to false, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        static int lastId;
        readonly int instanceId = ++lastId;
        string objectName = "";
        internal bool destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value;
        public int GetInstanceID() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => instanceId;

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays);
        public static Object Instantiate(Object original) => Clone(original, null, false);

        static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            if (original is GameObject go) return CloneGameObject(go, parent, worldPositionStays, map);
            if (original is Component c) { CloneGameObject(c.gameObject, parent, worldPositionStays, map); return map[c]; }
            var copy = (Object)original.MemberwiseCloneObject();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        object MemberwiseCloneObject()
        {
            var copy = (Object)MemberwiseClone();
            typeof(Object).GetField("instanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, ++lastId);
            return copy;
        }

        static GameObject CloneGameObject(GameObject original, Transform parent, bool worldPositionStays, Dictionary<Object, Object> map)
        {
            var clone = CopyTree(original, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform))
                    CopyFields(src, (Component)pair.Value, map);
            clone.selfActive = original.selfActive;
            if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            clone.isAsset = false;
            clone.RefreshActivation();
            return clone;
        }

        // Builds the copy as an asset (so that no message runs) with its transforms and components.
        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var copy = GameObject.CreateAsset(src.name);
            copy.selfActive = src.selfActive;
            copy.scenePart = src.scenePart;
            copy.holder = src.holder;
            copy.tag = src.tag;
            copy.layer = src.layer;
            map[src] = copy;
            var st = src.transform; var ct = copy.transform;
            map[st] = ct;
            Transform.CopyValues(st, ct);
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var cc = copy.AddComponentRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)cc).enabledFlag = b.enabledFlag;
                map[c] = cc;
            }
            foreach (var child in st.children.ToArray())
            {
                var cchild = CopyTree(child.gameObject, map);
                cchild.isAsset = false;
                cchild.transform.SetParent(ct, false);
            }
            return copy;
        }

        static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();

        // Copied, as Unity serializes them: of the game's classes the public and [SerializeField]
        // fields, of the stand-in's own component classes every field (but none of the core classes
        // Component/Behaviour/MonoBehaviour). Values: plain values and strings as they are, objects
        // remapped into the clone, lists and arrays as new containers, other class instances only when
        // the class is [Serializable] (shallow); otherwise the clone keeps what its constructor made.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (var f in FieldsToCopy(src.GetType()))
            {
                var value = f.GetValue(src);
                // A copy's event gets none of the original's runtime listeners, as in Unity.
                if (value is Events.UnityEvent) { f.SetValue(dst, Activator.CreateInstance(value.GetType())); continue; }
                // A [Serializable] instance is copied by reference, also when it sits inside a
                // list or an array, so the clone and the original share it. Unity's Instantiate
                // gives the clone its own copy of such objects.
                if (value == null || value is string || value is Object || value is Array || f.FieldType.IsValueType || IsList(value.GetType())
                    || value.GetType().IsDefined(typeof(SerializableAttribute), false) && value.GetType().Assembly != typeof(Object).Assembly
                       && !(value.GetType().Namespace ?? "").StartsWith("System"))
                    f.SetValue(dst, Remap(value, map));
            }
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static FieldInfo[] FieldsToCopy(Type type)
        {
            if (copiedFields.TryGetValue(type, out var list)) return list;
            var result = new List<FieldInfo>();
            for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        result.Add(f);
            }
            return copiedFields[type] = result.ToArray();
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var m) ? m : value;
            if (value is Array a && a.Rank == 1)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList l && IsList(value.GetType()))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in l) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            Engine.ScheduleDestroy(obj, Time.time + t);
        }
        /// <summary>
        /// allowDestroyingAssets is ignored, so an asset is destroyed at once. Unity refuses to
        /// destroy an asset with an error unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyNow(obj);

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            // A Transform here schedules its whole game object for destruction. Unity refuses to
            // destroy a Transform, reports an error and destroys nothing.
            if (obj is GameObject go) go.DestroyTree(true);
            else if (obj is Transform) Destroy(((Transform)obj).gameObject);
            else if (obj is Component c) c.DestroyComponent();
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // For an object that is not a root, its root is kept here, and with it every sibling
            // under that root. Unity warns that DontDestroyOnLoad only works for root objects and
            // keeps nothing.
            if (target is GameObject go) go.transform.root.gameObject.keep = true;
            else if (target is Component c) c.transform.root.gameObject.keep = true;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindAll(type).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = FindAll(type).ToArray();
            var result = Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return (Object[])result;
        }

        static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in Engine.gameObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }
    }
}
