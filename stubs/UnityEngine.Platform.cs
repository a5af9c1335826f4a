// Stand-in for Unity's platform services: Time, Application, PlayerPrefs (a file under persistentDataPath),
// Debug (prints), Resources (what the host registered by name), Screen, Input (set by the host for a frame),
// ScreenCapture, WWW (HTTP through the framework's client), JsonUtility and LayerMask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            frameCount = 0;
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, ChineseSimplified, ChineseTraditional, Czech, Danish,
        Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Kazakh, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak,
        Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
    }

    public static class Application
    {
        /// <summary>Set by the host (its --data folder).</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-player");
        /// <summary>
        /// Fixed at English unless the host sets it; Unity reports the device's language and
        /// doesn't allow setting it.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Stand-in only: true once the game asked to quit.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>
        /// Only prints the address; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Engine.Print("[url] open " + url); }

        /// <summary>
        /// Doesn't end the program as Unity's Quit does; the host sees QuitRequested instead.
        /// </summary>
        public static void Quit()
        {
            QuitRequested = true;
            Engine.Print("[app] quit");
        }

        internal static void Reset()
        {
            QuitRequested = false;
            targetFrameRate = -1;
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        internal static void Reload() { values = null; }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue; }

        /// <summary>
        /// Writes the file on every call, where Unity keeps changes in memory until Save or
        /// quitting.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print("[log] " + message); }
        public static void LogError(object message) { Engine.Print("[error] " + message); }
        public static void LogException(Exception e) { Engine.Print("[exception] " + e); }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

        /// <summary>Stand-in only: what the project's Resources folder would hold under this name.</summary>
        public static void Register(string path, Object asset) { registry[path] = asset; }

        public static Object Load(string path) { return registry.TryGetValue(path, out var o) ? o : null; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes the host may set, where Unity reports the real screen and doesn't allow
        /// setting them.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        private static bool mouseDown, mouseUp;

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        /// <summary>
        /// Only button 0 can be pressed here; Unity also reports other mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        /// <summary>Stand-in only: a key released during the next frame.</summary>
        public static void SimulateKeyUp(KeyCode key) { keysUp.Add(key); }

        /// <summary>Stand-in only: the finger pressed or lifted during the next frame.</summary>
        public static void SimulatePointer(bool down, bool up)
        {
            mouseDown |= down;
            mouseUp |= up;
        }

        internal static void EndFrame()
        {
            keysUp.Clear();
            mouseDown = mouseUp = false;
        }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes an empty picture file under the given name in persistentDataPath.</summary>
        public static void CaptureScreenshot(string filename)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), new byte[0]);
        }
    }

    /// <summary>Fetches a URL with the framework's HTTP client; a failure is reported in error, as Unity's WWW does.</summary>
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task<string> request;

        public WWW(string url)
        {
            request = url.StartsWith("file://")
                ? Task.Run(() => File.ReadAllText(new Uri(url).LocalPath))
                : client.GetStringAsync(url);
        }

        public override bool keepWaiting { get { return !request.IsCompleted; } }

        public string text { get { return request.IsCompletedSuccessfully ? request.Result : string.Empty; } }

        public string error
        {
            get
            {
                if (!request.IsCompleted) return null;
                return request.IsCompletedSuccessfully ? null : (request.Exception?.GetBaseException().Message ?? "cancelled");
            }
        }

        public void Dispose() { }
    }

    public static class JsonUtility
    {
        /// <summary>Reads JSON into the public fields of a new T.</summary>
        public static T FromJson<T>(string json)
        {
            // Newtonsoft also fills public properties and leaves private [SerializeField] fields
            // unset, while Unity's JsonUtility reads only serializable fields.
            return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });
        }
    }

    public static class LayerMask
    {
        /// <summary>Stand-in only: the project's layer names, as set in its tag manager.</summary>
        public static readonly Dictionary<int, string> Names = new Dictionary<int, string> { { 0, "Default" }, { 5, "UI" } };

        public static string LayerToName(int layer) { return Names.TryGetValue(layer, out var n) ? n : string.Empty; }
    }
}
