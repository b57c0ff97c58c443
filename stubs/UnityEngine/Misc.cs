// Stand-in for the Unity engine (UnityEngine): GUI, GUILayout, GUILayoutOption, GUIStyle, GUIStyleState, Handheld,
// iPhoneSettings, iPhoneGeneration, SystemInfo, SleepTimeout, RuntimePlatform, Space, PlayMode; BState (reset of this part's state).
namespace UnityEngine
{
    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void Label(string text, params GUILayoutOption[] options) { }
    }

    public class GUILayoutOption { }
    public sealed class GUIStyleState { public Color textColor { get; set; } }
    public sealed class GUIStyle { public GUIStyleState normal { get; set; } = new GUIStyleState(); }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    public enum iPhoneGeneration { Unknown, iPhone4, iPhone4S, iPhone5, iPad2Gen, iPad3Gen, iPadMini1Gen }

    public static class iPhoneSettings
    {
        public static iPhoneGeneration generation => iPhoneGeneration.Unknown;
        public static string systemVersion => "6.0";
    }

    public static class SystemInfo
    {
        /// <summary>A fixed identifier, the same on every run.</summary>
        public static string deviceUniqueIdentifier => "5f1e6c2a9b0d4e73a8c1f02b6d9e4a37";
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum Space { World = 0, Self = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    /// <summary>Engine.Reset calls this: forgets touching colliders, reseeds Random.</summary>
    internal static class BState
    {
        internal static void Reset() { Physics.ResetTriggers(); Random.seed = 12345; }
    }
}
