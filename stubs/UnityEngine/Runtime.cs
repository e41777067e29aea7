// Stand-in for UnityEngine's runtime services: Debug (to standard error), Time (the fixed frame step),
// PlayerPrefs (kept in a file), Resources (the JSON files copied beside the game), Screen and Camera
// (a phone's), Application, Input, RemoteSettings, WWW (no network here), yield instructions, and the
// asset and media types the game holds (Sprite, Texture2D, Material, AudioSource, Animator, Canvas),
// and UnityEvent for the UI's events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, type);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Always one fixed frame step, unlike Unity, where it is the measured length of the last
        /// frame.
        /// </summary>
        public static float deltaTime { get { return 1f / Frames.PerSecond; } }
        public static float time { get { return (float)Frames.time; } }
    }

    public static class PlayerPrefs
    {
        static string path;
        static Dictionary<string, string> strings = new Dictionary<string, string>();
        static Dictionary<string, int> ints = new Dictionary<string, int>();

        class Stored { public Dictionary<string, string> strings { get; set; } public Dictionary<string, int> ints { get; set; } }

        /// <summary>Where the preferences live; what is there is read now and every change is written back.</summary>
        public static void UseFile(string file)
        {
            path = file;
            strings = new Dictionary<string, string>();
            ints = new Dictionary<string, int>();
            if (!File.Exists(file)) return;
            Stored stored = JsonSerializer.Deserialize<Stored>(File.ReadAllText(file));
            strings = stored.strings ?? strings;
            ints = stored.ints ?? ints;
        }

        public static string GetString(string key, string defaultValue = "") { return strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return ints.TryGetValue(key, out int v) ? v : defaultValue; }
        /// <summary>
        /// Every Set writes the file at once, while Unity writes only on Save or on quitting.
        /// </summary>
        public static void SetString(string key, string value) { strings[key] = value; Save(); }
        public static void SetInt(string key, int value) { ints[key] = value; Save(); }

        public static void Save()
        {
            if (path == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(new Stored { strings = strings, ints = ints }));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            // Only a JSON file is found, and only as a TextAsset, while Unity loads any asset
            // type.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            return new TextAsset { name = path, text = File.ReadAllText(file) };
        }
    }

    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// The stack trace is always empty here, unlike Unity, which passes one.
        /// </summary>
        internal static void RaiseLog(string text, LogType type) { logMessageReceived?.Invoke(text, string.Empty, type); }
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        /// <summary>
        /// Only raises quitting and the process keeps running, unlike Unity's player, which exits.
        /// </summary>
        public static void Quit() { quitting?.Invoke(); }
        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>The key is down for the next frame (the start's "key" command).</summary>
        public static void Press(KeyCode key) { down.Add(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        internal static void EndFrame() { down.Clear(); }
    }

    public static class RemoteSettings
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static RemoteSettings() { Frames.OnReset += values.Clear; }

        /// <summary>Gives a key the value the remote settings service would answer.</summary>
        public static void SetString(string key, string value) { values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out string v) ? v : defaultValue; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>There is no network here: every request ends at once with an error.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url) { }
        public string error { get { return "Cannot resolve destination host"; } }
        public Texture2D texture { get { return null; } }
        public override bool keepWaiting { get { return false; } }
        public void Dispose() { }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public int width { get; }
        public int height { get; }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture == null ? "Sprite" : texture.name };
        }
    }

    public class Material : Object { }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public class AudioSource : Behaviour
    {
        public void Play() { }
    }

    public class Animator : Behaviour { }

    public class Camera : Behaviour
    {
        public float aspect { get { return (float)Screen.width / Screen.height; } }
    }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A UI event: the listeners the scene gave it, run in order.</summary>
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners) call(arg0); }
    }
}
