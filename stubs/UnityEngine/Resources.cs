// Stand-in for the Unity engine (UnityEngine): Resources (objects registered with Engine.RegisterResource).
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path, Type systemTypeInstance) => Engine.LoadResource(path, systemTypeInstance);
    }
}
