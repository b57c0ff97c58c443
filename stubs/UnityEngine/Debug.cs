// Stand-in for the Unity engine (UnityEngine): Debug (messages go to Engine.log).
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Engine.Write(Text(message));
        public static void LogWarning(object message) => Engine.Write("Warning: " + Text(message));
        public static void LogError(object message) => Engine.Write("Error: " + Text(message));
        static string Text(object message) => message == null ? "Null" : message.ToString();
    }
}
