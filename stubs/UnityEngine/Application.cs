// Part of the Unity engine stand-in: Application, Debug, PlayerPrefs, Screen, SystemInfo, Input and other device-facing statics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        public static event LogCallback logMessageReceived;
        internal static void ClearHandlers() { logMessageReceived = null; }
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var h = logMessageReceived;
            if (h != null) h(condition, stackTrace, type);
        }

        internal static string Setting(string name, string fallback)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }
        static string Folder(string env, string sub)
        {
            var path = Path.GetFullPath(Setting(env, Path.Combine(Directory.GetCurrentDirectory(), ".run", sub)));
            Directory.CreateDirectory(path);
            return path;
        }
        public static string persistentDataPath { get { return Folder("UNITY_PERSISTENT_DATA_PATH", "persistent"); } }
        public static string streamingAssetsPath { get { return Folder("UNITY_STREAMING_ASSETS_PATH", "streaming"); } }
        // Beside persistentDataPath, so a run (or test) with its own data folder also has its own cache.
        public static string temporaryCachePath { get { return Beside("cache"); } }
        // The device keeps PlayerPrefs and its id outside the app's files, so clearing those leaves them.
        internal static string prefsPath { get { return Beside("prefs"); } }
        static string Beside(string name)
        {
            var path = Path.Combine(Path.GetDirectoryName(persistentDataPath.TrimEnd(Path.DirectorySeparatorChar)), name);
            Directory.CreateDirectory(path);
            return path;
        }
        public static string version { get { return Setting("UNITY_APP_VERSION", "1.0.0"); } }
        public static string productName { get { return "Revolve"; } }
        [Obsolete] public static string bundleIdentifier { get { return identifier; } }
        public static string identifier { get { return "com.standin.revolve"; } }
        /// <summary>
        /// The platform is always Android in this stub, whatever machine it runs on, unlike Unity,
        /// which reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isShowingSplashScreen { get { return false; } }
        /// <summary>
        /// Always reachable over a local network in this stub, unlike Unity, which reflects the
        /// device's current network state.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only logs the URL in this stub, unlike Unity, which opens it in the device's browser or
        /// handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[Application.OpenURL] " + url); }
        [Obsolete] public static void CaptureScreenshot(string filename, int superSize) { Debug.Log("[Application.CaptureScreenshot] " + filename + " (no renderer: nothing written)"); }
        [Obsolete] public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        // No advertising identifier on this machine: the request is not sent, as Unity answers on platforms without one.
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod) { return false; }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }
    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        static readonly Logger s_Logger = new Logger();
        [Obsolete] public static ILogger logger { get { return s_Logger; } }
        public static ILogger unityLogger { get { return s_Logger; } }
        public static bool isDebugBuild { get { var v = Application.Setting("UNITY_DEBUG_BUILD", "false"); return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase); } }

        static void Write(LogType type, string text, string stack)
        {
            // Only plain logs are dropped when logEnabled is false here; warnings, errors and
            // exceptions still print and reach logMessageReceived, unlike Unity, whose disabled
            // logger drops every type.
            if (type == LogType.Log && !s_Logger.logEnabled) return;
            var line = type == LogType.Log ? text : "[" + type + "] " + text;
            if (type == LogType.Log || type == LogType.Warning) Console.Out.WriteLine(line);
            else Console.Error.WriteLine(line + (string.IsNullOrEmpty(stack) ? "" : "\n" + stack));
            Application.RaiseLog(text, stack ?? "", type);
        }
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Text(message), null); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), null); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, Text(message), null); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
    }

    // PlayerPrefs: a small JSON key/value file beside persistentDataPath, written on each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string FilePath { get { return Path.Combine(Application.prefsPath, "PlayerPrefs.json"); } }
        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                        foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)))
                            s_Values[kv.Key] = kv.Value is long ? (object)(int)(long)kv.Value : kv.Value is double ? (object)(float)(double)kv.Value : kv.Value;
                }
                return s_Values;
            }
        }
        internal static void Forget() { s_Values = null; }
        static void Set(string key, object value) { Values[key] = value; Save(); }
        static T Get<T>(string key, T defaultValue) { object v; return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            var tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(Values, Formatting.Indented));
            File.Copy(tmp, FilePath, true);
            File.Delete(tmp);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class SystemInfo
    {
        // A plain device, described from this machine where it can be.
        public static string deviceModel { get { return "StandIn Device"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceUniqueIdentifier
        {
            get
            {
                var path = Path.Combine(Application.prefsPath, "device-id");
                if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(path).Trim();
            }
        }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string graphicsDeviceName { get { return "None"; } }
        public static string graphicsDeviceVendor { get { return "None"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.Null; } }
        /// <summary>
        /// Every format is reported as supported in this stub, unlike Unity, whose answer depends
        /// on the graphics device.
        /// </summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }

    public enum KeyCode { Z = 122 }
    public enum TouchPhase { Began }
    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
    }

    // No input device: the host drives the game through its own API (StandIn.Engine.Tap ...).
    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
        public static bool multiTouchEnabled { get; set; }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        // The finger of the host's press/release: down the frame after a press, held until a release, up the frame after
        // it; rays from the screen hit the object it was put on.
        internal static GameObject s_Pointed;
        internal static bool s_Held;
        internal static int s_DownFrame = -1, s_UpFrame = -1;
        public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == s_DownFrame; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Time.frameCount == s_UpFrame; }
    }

    public static class QualitySettings
    {
        static int s_Level = 2;
        public static string[] names { get { return new[] { "Low", "Medium", "High" }; } }
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
    }

    // JNI is not there off a device: Java calls fail as they fail in the Unity editor.
    public class AndroidJavaException : Exception { public AndroidJavaException(string message) : base(message) { } }
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw new AndroidJavaException("JNI is not available: " + className); }
        protected AndroidJavaObject() { }
        public T Call<T>(string methodName, params object[] args) { throw new AndroidJavaException("JNI is not available: " + methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { throw new AndroidJavaException("JNI is not available: " + methodName); }
        public T Get<T>(string fieldName) { throw new AndroidJavaException("JNI is not available: " + fieldName); }
        public T GetStatic<T>(string fieldName) { throw new AndroidJavaException("JNI is not available: " + fieldName); }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw new AndroidJavaException("JNI is not available: " + className); }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
        public static bool CleanCache()
        {
            var dir = Path.Combine(Application.temporaryCachePath, "bundles");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            return true;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { OpenGLES2 = 8, OpenGLES3 = 11, Null = 4 }
}

namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        // Crash reporting service stand-in: nothing is reported.
        public static void Init(string appId, string version = "", string userId = "") { }
    }
}
