// Stand-in for the Unity engine (UnityEngine): Application and Screen.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get { string p = Engine.persistentDataPath; if (!string.IsNullOrEmpty(p)) Directory.CreateDirectory(p); return p; }
        }
        public static RuntimePlatform platform => Engine.platform;
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) { }
        public static void Quit()
        {
            Engine.SendToAll("OnApplicationQuit", false, null);
            Engine.quitRequested = true;
        }
        // loaded over the next frames by Engine.Step from the scenes registered with Engine.RegisterScene
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            var op = new AsyncOperation(levelName);
            Engine.asyncOps.Add(op);
            return op;
        }
    }

    public static class Screen
    {
        public static int width => Engine.screenWidth;
        public static int height => Engine.screenHeight;
        public static int sleepTimeout { get; set; } = -2;   // SleepTimeout.SystemSetting
    }
}
