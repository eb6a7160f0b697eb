// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn): Component and Behaviour.
using System;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        internal override string GetName() => go != null ? go.name : base.GetName();
        internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }

        /// <summary>
        /// Lookups go through GameObject.GetComponent, so on a scene part a missing concrete
        /// component is added rather than giving null as Unity does.
        /// </summary>
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();

        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        // Lifecycle hooks, used by MonoBehaviour.
        internal virtual void Activate() { }
        internal virtual void Deactivate() { }
        internal virtual void OnDestroyed() { }

        internal void DestroyComponent()
        {
            if (destroyed) return;
            if (go.activeState) Deactivate();
            OnDestroyed();
            destroyed = true;
            if (!(this is Transform)) go.components.Remove(this);
        }
    }

    public partial class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (go != null && go.activeState) { if (value) Activate(); else Deactivate(); }
            }
        }
    }
}
