// Stand-in for the Unity engine (UnityEngine): Component and Behaviour.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started, onEnabled;   // Awake ran / Start ran / OnEnable ran without OnDisable since

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public Animation animation => go?.GetComponent<Animation>();
        public Rigidbody rigidbody => go?.GetComponent<Rigidbody>();
        internal override string GetName() => (object)go != null ? go.name : base.GetName();
        internal override void SetName(string value) { if ((object)go != null) go.name = value; else base.SetName(value); }

        public T GetComponent<T>() where T : Component => go?.GetComponent<T>();
        internal Component GetComponent(Type type) => go?.GetComponent(type);
        public T[] GetComponents<T>() where T : Component => go?.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() where T : Component => go?.GetComponentsInChildren<T>(false);
        internal T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component => go?.GetComponentsInChildren<T>(includeInactive);
        internal T GetComponentInChildren<T>() where T : Component => go?.GetComponentInChildren<T>();
        public void BroadcastMessage(string methodName) => go?.BroadcastMessage(methodName);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                // On a destroyed behaviour, this setter records the flag and returns without a
                // callback. Unity throws MissingReferenceException when a destroyed object is used
                // this way.
                if (destroyed || (object)go == null) return;
                if (value) Engine.Enable(this); else Engine.Disable(this);
            }
        }
    }
}
