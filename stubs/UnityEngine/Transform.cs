// Stand-in for the Unity engine (UnityEngine): Transform (hierarchy and local/world placement).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = new Vector3(1f, 1f, 1f);

        internal Transform() { }

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => (object)_parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = (object)_parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => (object)_parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        /// <summary>
        /// Unity exposes lossyScale and root publicly. Here both are internal.
        /// </summary>
        internal Vector3 lossyScale => (object)_parent == null ? _localScale : Mul(_parent.lossyScale, _localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = _localPosition + _localRotation * Mul(_localScale, p);
            return (object)_parent == null ? v : _parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = (object)_parent == null ? position : _parent.InverseTransformPoint(position);
            return Div(Quaternion.Inverse(_localRotation) * (p - _localPosition), _localScale);
        }
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.World) rotation = q * rotation; else _localRotation = _localRotation * q;
        }

        // setting parent keeps the world position, rotation and scale
        public Transform parent { get => _parent; set => SetParent(value, true); }
        internal void SetParent(Transform newParent, bool keepWorld)
        {
            if ((object)newParent != null && newParent.destroyed) newParent = null;
            if (ReferenceEquals(newParent, _parent)) return;
            for (Transform t = newParent; (object)t != null; t = t._parent)
                if (ReferenceEquals(t, this)) { Debug.LogError("Cannot parent " + name + " under its own child"); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            var snap = Engine.Snapshot(gameObject);
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            if (keepWorld)
            {
                position = wp; rotation = wr;
                _localScale = (object)newParent == null ? ws : Div(ws, newParent.lossyScale);
            }
            Engine.ApplyTransitions(snap);
        }
        internal Transform root { get { Transform t = this; while ((object)t._parent != null) t = t._parent; return t; } }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        // "a/b/c": a path of child names, inactive children included
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.children) if (!c.destroyed && c.name == part) { next = c; break; }
                if ((object)next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string name) => Find(name);
        /// <summary>
        /// Iterates a copy of the child list taken when enumeration starts, so reparenting during a
        /// foreach does not change what it visits. Unity's enumerator reads the live child count
        /// and index on each step.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static float SafeDiv(float a, float b) => b == 0f ? 0f : a / b;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(SafeDiv(a.x, b.x), SafeDiv(a.y, b.y), SafeDiv(a.z, b.z));
    }
}
