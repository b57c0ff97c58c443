// Stand-in for the Unity engine (UnityEngine): Instantiate (hierarchy copy) and the serializer's defaults for new components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const int MaxDepth = 8;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if ((object)src == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root;
            Engine.deferDepth++;
            try
            {
                root = CreateTree(src, null, map);
                foreach (var kv in map)
                    if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
                root.name = src.name + "(Clone)";
                root.transform.localPosition = position;
                root.transform.localRotation = rotation;
            }
            finally { Engine.deferDepth--; }
            if (Engine.deferDepth == 0) Engine.ActivateTree(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CreateTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name) { layer = src.layer };
            dst.activeFlag = src.activeFlag;
            map[src] = dst;
            map[src.transform] = dst.transform;
            if ((object)parent != null) { dst.transform._parent = parent; parent.children.Add(dst.transform); }
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
                map[c] = nc;
                Engine.Attach(dst, nc);
            }
            foreach (Transform child in src.transform.children.ToArray())
                if (!child.destroyed) CreateTree(child.gameObject, dst.transform, map);
            return dst;
        }

        // instance fields of the class chain, stopping at the engine's own bases
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fs)) return fs;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !Msg.IsEngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false)) list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                if (TryCopy(f.GetValue(src), map, 0, out object v)) f.SetValue(dst, v);
            if (dst is Component) InitDefaults(dst, 0);
        }

        // references into the copied hierarchy are remapped; arrays, List<T> and [Serializable] values are deep-copied;
        // other engine objects stay shared; values the serializer would not keep (dictionaries, delegates...) are not copied
        static bool TryCopy(object v, Dictionary<object, object> map, int depth, out object result)
        {
            result = v;
            if (v == null) return true;
            if (v is Object o) { if (map.TryGetValue(o, out object m)) result = m; return true; }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return true;
            if (depth > MaxDepth) return false;
            if (t.IsArray)
            {
                var a = (Array)v;
                // Unity's serializer keeps no multidimensional array, so Unity's Instantiate does
                // not carry one over to the copy. Here the copy gets a shallow clone of the
                // original's array, and the elements themselves are not deep-copied.
                if (a.Rank != 1) { result = a.Clone(); return true; }
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = a.GetValue(i);
                    na.SetValue(TryCopy(e, map, depth + 1, out object ce) ? ce : e, i);
                }
                result = na; return true;
            }
            // Nested collections such as int[][] or List<List<int>> are deep-copied here through
            // the recursion. Unity's serializer keeps neither kind, so Unity's Instantiate does
            // not copy them.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(TryCopy(e, map, depth + 1, out object ce) ? ce : e);
                result = nl; return true;
            }
            if (IsSerializable(t))
            {
                object n = New(t);
                foreach (FieldInfo f in Fields(t))
                    if (TryCopy(f.GetValue(v), map, depth + 1, out object fv)) f.SetValue(n, fv);
                result = n; return true;
            }
            // Any struct that reaches this line is kept by value here, even a project struct
            // without [Serializable]. Unity's serializer stores only its own structs and structs
            // marked [Serializable].
            return t.IsValueType;   // engine structs (Vector3...) are plain values
        }

        // a project or plug-in type marked [Serializable] that the serializer stores by value
        internal static bool IsSerializable(Type t) =>
            t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !t.IsPrimitive && !t.IsEnum
            && !t.IsAbstract && !t.IsInterface && !t.IsGenericTypeDefinition && t.Assembly != typeof(object).Assembly
            && !(t.Namespace ?? "").StartsWith("System");

        static object New(Type t)
        {
            if (!t.IsValueType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // what the serializer leaves in a new component: public null arrays/lists/strings become empty,
        // public [Serializable] class fields get an instance (recursively, depth-limited)
        internal static void InitDefaults(object o, int depth)
        {
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                if (!f.IsPublic || f.IsInitOnly) continue;
                Type ft = f.FieldType;
                object v = f.GetValue(o);
                if (v == null)
                {
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (depth < 5 && IsSerializable(ft)) { v = New(ft); f.SetValue(o, v); }
                }
                if (v != null && depth < 5 && IsSerializable(ft))
                {
                    InitDefaults(v, depth + 1);
                    if (ft.IsValueType) f.SetValue(o, v);
                }
            }
        }
    }
}
