// Stand-in for the Unity engine (UnityEngine): message dispatch by method name (Awake, Update, SendMessage targets...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Msg
    {
        internal sealed class Handler { internal MethodInfo method; internal Type param; }

        static readonly Dictionary<(Type, string), Handler[]> cache = new Dictionary<(Type, string), Handler[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // methods with that name and at most one parameter, walking the class chain from the runtime class down
        // to (not including) the engine's own bases; the most derived come first
        internal static Handler[] Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out Handler[] found)) return found;
            var list = new List<Handler>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.ContainsGenericParameters) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length <= 1) list.Add(new Handler { method = m, param = ps.Length == 1 ? ps[0].ParameterType : null });
                }
            return cache[(type, name)] = list.ToArray();
        }
        internal static bool IsEngineBase(Type t) =>
            t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);

        // with an argument: a method taking one parameter that accepts it, else one taking none; without: one taking none
        internal static Handler Pick(Handler[] hs, bool hasArg, object arg)
        {
            if (hasArg)
                foreach (Handler h in hs)
                    if (h.param != null && (arg == null ? !h.param.IsValueType || Nullable.GetUnderlyingType(h.param) != null : h.param.IsInstanceOfType(arg)))
                        return h;
            foreach (Handler h in hs) if (h.param == null) return h;
            return null;
        }

        // true when the component has a receiver; exceptions are logged and swallowed
        internal static bool Send(Component c, string name, bool hasArg = false, object arg = null)
        {
            Handler h = Pick(Find(c.GetType(), name), hasArg, arg);
            if (h == null) return false;
            Call(c, h.method, h.param == null ? null : new[] { arg });
            return true;
        }

        internal static void Call(Component c, MethodInfo m, object[] args)
        {
            try
            {
                object r = m.Invoke(c, args);
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);   // IEnumerator Start() etc.
            }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException?.ToString() ?? e.ToString()); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }
    }
}
