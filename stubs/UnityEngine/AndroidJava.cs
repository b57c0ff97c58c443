// Stand-in for the Unity engine (UnityEngine): AndroidJavaClass, AndroidJavaObject, AndroidJavaRunnable.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    /// <summary>Calls go nowhere and return default(T), except: when a loaded assembly holds a C# class whose
    /// full name is the Java class name, or else a stand-in of this assembly whose name is the Java class's simple
    /// name, its public static methods/fields/properties are used by name;
    /// and com.unity3d.player.UnityPlayer.currentActivity is an object whose runOnUiThread runs the runnable at once.</summary>
    public sealed class AndroidJavaClass : IDisposable
    {
        readonly string _name;
        readonly Type _type;

        public AndroidJavaClass(string className)
        {
            _name = className;
            string full = className?.Replace('/', '.').Replace('$', '+');
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = null;
                try { t = asm.GetType(full, false); } catch { }
                if (t != null) { _type = t; break; }
            }
            if (_type == null && full != null)          // else a stand-in of stubs/ by the simple name
            {
                string simple = full.Substring(full.LastIndexOf('.') + 1);
                _type = typeof(AndroidJavaClass).Assembly.GetTypes().FirstOrDefault(t => t.Name == simple);
            }
        }

        public void CallStatic(string methodName, params object[] args) => Invoke(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => Convert<T>(Invoke(methodName, args));

        public T GetStatic<T>(string fieldName)
        {
            if (_type != null)
            {
                FieldInfo f = _type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
                if (f != null) return Convert<T>(f.GetValue(null));
                PropertyInfo p = _type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static);
                if (p != null) return Convert<T>(p.GetValue(null));
                return default(T);
            }
            if (_name == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(true);
            return default(T);
        }

        object Invoke(string methodName, object[] args)
        {
            if (_type == null) return null;
            args = args ?? new object[0];
            foreach (MethodInfo m in _type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (m.Name != methodName) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length != args.Length) continue;
                bool ok = true;
                for (int i = 0; i < ps.Length && ok; i++)
                    ok = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
                if (!ok) continue;
                try { return m.Invoke(null, args); }
                catch (TargetInvocationException e) when (e.InnerException != null)
                { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            return null;
        }

        static T Convert<T>(object o) => o is T t ? t : default(T);
        public void Dispose() { }
    }

    public sealed class AndroidJavaObject : IDisposable
    {
        readonly bool _activity;
        internal AndroidJavaObject(bool activity) { _activity = activity; }

        public void Call(string methodName, params object[] args)
        {
            if (_activity && methodName == "runOnUiThread" && args != null && args.Length == 1 && args[0] is AndroidJavaRunnable r) r();
        }

        public void Dispose() { }
    }
}
