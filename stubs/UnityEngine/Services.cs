// Stand-in for the Unity engine: Time, Input, Touch, Screen, Application, RuntimePlatform, Debug, SendMessageOptions.
using System;
using System.IO;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Time
    {
        internal static double s_time;
        internal static int s_frame;
        /// <summary>Seconds of (scaled) game time at the start of this frame.</summary>
        public static float time => (float)s_time;
        public static float deltaTime => EngineHost.deltaTime;
        public static int frameCount => s_frame;
    }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
    }

    public static class Input
    {
        internal static Vector3 s_mouse;
        internal static bool s_held, s_prevHeld, s_down, s_up;
        internal static Touch[] s_touches = new Touch[0];
        public static Vector3 mousePosition => s_mouse;
        /// <summary>
        /// Only button 0 is modelled; other buttons always read false, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_held;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_up;
        public static int touchCount => s_touches.Length;
        public static Touch[] touches => (Touch[])s_touches.Clone();
        public static bool multiTouchEnabled { get; set; } = true;
        internal static void Edges() { s_down = s_held && !s_prevHeld; s_up = !s_held && s_prevHeld; s_prevHeld = s_held; }
        internal static void Clear() { s_mouse = Vector3.zero; s_held = s_prevHeld = s_down = s_up = false; s_touches = new Touch[0]; multiTouchEnabled = true; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
    }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer whatever the host, where Unity reports the running platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        public static string persistentDataPath { get; internal set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BabyCare");
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    public static class Debug
    {
        public static void Log(object message) => Write("", message);
        public static void LogError(object message) => Write("Error: ", message);
        /// <summary>The console gets the stack trace too; the trace only the first line.</summary>
        public static void LogException(Exception exception) => Write("Exception: ", exception.GetType().FullName + ": " + exception.Message, exception.StackTrace);
        static void Write(string prefix, object message, string detail = null)
        {
            string text = prefix + (message == null ? "Null" : message.ToString());
            Console.WriteLine(detail == null ? text : text + "\n" + detail);
            EngineHost.Emit("log", text);
        }
    }
}
