// Stand-in for the Unity engine (UnityEngine): GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true, dontDestroy, isAsset;
        readonly Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            Engine.Attach(this, _transform);
            Engine.objects.Add(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public Animation animation => GetComponent<Animation>();
        /// <summary>
        /// Any int is stored here, unlike Unity, which rejects a layer outside 0 to 31 with an
        /// error.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; (object)t != null; t = t._parent)
                {
                    GameObject g = t.gameObject;
                    if (g.destroyed || !g.activeFlag || g.isAsset) return false;
                }
                return true;
            }
        }
        // a registered prefab (or a child of one): never ticked, not found, not part of any scene
        internal bool IsAsset => _transform.root.gameObject.isAsset;

        public void SetActive(bool value)
        {
            // On a destroyed object this stub returns quietly, unlike Unity, which throws
            // MissingReferenceException.
            if (activeFlag == value || destroyed) return;
            var snap = Engine.Snapshot(this);
            activeFlag = value;
            Engine.ApplyTransitions(snap);
        }
        public void SetActiveRecursively(bool state)
        {
            if (destroyed) return;
            var snap = Engine.Snapshot(this);
            foreach (var e in snap) e.go.activeFlag = state;
            Engine.ApplyTransitions(snap);
        }

        public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));
        internal Component AddComponent(Type type) => Engine.AddComponent(this, type);

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return null;
        }
        internal Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() where T : Component
        {
            var list = new List<T>();
            foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() where T : Component
        {
            var list = new List<T>();
            Collect(list, false, true);
            return list.Count > 0 ? list[0] : null;
        }
        internal T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            var list = new List<T>();
            Collect(list, includeInactive, false);
            return list.ToArray();
        }
        // depth first, this object first; inactive objects are skipped unless includeInactive
        internal bool Collect<T>(List<T> list, bool includeInactive, bool firstOnly) where T : Component
        {
            if (destroyed || (!includeInactive && !activeInHierarchy)) return false;
            foreach (Component c in components)
                if (c is T t && !c.destroyed) { list.Add(t); if (firstOnly) return true; }
            foreach (Transform child in _transform.children.ToArray())
                if (child.gameObject.Collect(list, includeInactive, firstOnly) && firstOnly) return true;
            return false;
        }

        public void SendMessage(string methodName) => Send(methodName, false, null, SendMessageOptions.RequireReceiver, false);
        public void SendMessage(string methodName, object value) => Send(methodName, true, value, SendMessageOptions.RequireReceiver, false);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Send(methodName, true, value, options, false);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => Send(methodName, true, parameter, options, true);
        internal void BroadcastMessage(string methodName) => Send(methodName, false, null, SendMessageOptions.RequireReceiver, true);

        // calls methodName on every component (of this object, or of it and its active descendants when broadcasting)
        internal void Send(string methodName, bool hasArg, object arg, SendMessageOptions options, bool broadcast)
        {
            var targets = new List<Component>();
            if (broadcast) Collect(targets, false, false);
            else if (activeInHierarchy) targets.AddRange(components);
            bool found = false;
            foreach (Component c in targets)
                if (!c.destroyed && !(c is Transform) && Msg.Send(c, methodName, hasArg, arg)) found = true;
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (object " + name + ")");
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in Engine.objects.ToArray())
                    if (go.name == name && go.activeInHierarchy) return go;
                return null;
            }
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            for (int pass = 0; pass < (rootOnly ? 1 : 2); pass++)
                foreach (GameObject go in Engine.objects.ToArray())
                {
                    if (go.name != parts[0] || !go.activeInHierarchy || (pass == 0) != ((object)go.transform.parent == null)) continue;
                    Transform t = parts.Length > 1 && parts[1].Length > 0 ? go.transform.Find(parts[1]) : go.transform;
                    if ((object)t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            return null;
        }
    }
}
