// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn): Transform and
// RectTransform as a hierarchy. Values are stored as they are set; position is localPosition plus
// the parent's position (rotation and scale of the parents are not applied); eulerAngles is the
// local one, kept apart from localRotation. anchoredPosition is the x/y of localPosition.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localEulerAngles { get; set; }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }
        public Vector3 eulerAngles { get => localEulerAngles; set => localEulerAngles = value; }

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p != null && p.destroyed) p = null;
            if (p == parentTransform) return;
            var world = position;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
            go.RefreshActivation();
        }

        // Finds a child by name, or by a path of names separated by '/'; inactive children count, and
        // so do the children of a stand-in's blank parents. In a scene part each missing part becomes
        // a blank part: a name alone (the game also looks names up through the whole tree) under its
        // own blank parent "<name>Root", as a field's placeholder sits; a path's parts each a child
        // of the one before.
        public Transform Find(string path)
        {
            var parts = path.Split('/');
            var t = this;
            foreach (var part in parts)
            {
                var next = t.Child(part);
                if (next == null && t.go.scenePart)
                    next = GameObject.ScenePart(part, parts.Length == 1 ? GameObject.Holder(part, t) : t).transform;
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        Transform Child(string name) => children.FirstOrDefault(c => c.name == name)
            ?? children.Where(c => c.go.holder).SelectMany(c => c.children).FirstOrDefault(c => c.name == name);
        public Transform FindChild(string path) => Find(path);

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal static void CopyValues(Transform from, Transform to)
        {
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localRotation = from.localRotation;
            to.localEulerAngles = from.localEulerAngles;
            if (from is RectTransform a && to is RectTransform b)
            {
                b.sizeDelta = a.sizeDelta;
                b.pivot = a.pivot;
            }
        }
    }

    public partial class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector2 sizeDelta { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }
}
