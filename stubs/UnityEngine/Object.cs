// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object.
using System;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;          // set when the destroy takes effect; the object then compares == null
        string _name = "";

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => _name;
        internal virtual void SetName(string value) => _name = value ?? "";

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);
        /// <summary>
        /// This stub shows the short type name, as in "Cube (GameObject)", unlike Unity, which
        /// shows the full name, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj) => Engine.ScheduleDestroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.ScheduleDestroy(obj, t);
        public static void DestroyObject(Object obj) => Engine.ScheduleDestroy(obj, 0f);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if ((object)go != null) go.transform.root.gameObject.dontDestroy = true;
        }
        public static Object FindObjectOfType(Type type) => Engine.FindObjectOfType(type);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, position, rotation);

        internal Object ShallowCopy() => (Object)MemberwiseClone();
    }
}
