// Stand-in for the engine's runtime services: Time and Input stepped by the host, Application, Screen,
// QualitySettings, PlayerPrefs kept in a file, Resources read from the Resources folder, JsonUtility, Debug, WWW.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }
        internal static void Reset() { deltaTime = time = timeSinceLevelLoad = 0; timeScale = 1; }
    }

    public enum KeyCode
    {
        Return = 13, Escape = 27, RightArrow = 275, LeftArrow = 276, JoystickButton0 = 330
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), tapped = new HashSet<KeyCode>();

        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        /// <summary>Host: the key goes down in the next frame and stays held.</summary>
        public static void Press(KeyCode key) { down.Add(key); held.Add(key); }
        /// <summary>Host: presses the key for the next frame only.</summary>
        public static void Tap(KeyCode key) { Press(key); tapped.Add(key); }
        /// <summary>Host: releases a held key from the next frame on.</summary>
        public static void Release(KeyCode key) { held.Remove(key); }

        internal static void EndFrame() { down.Clear(); held.ExceptWith(tapped); tapped.Clear(); }
        internal static void Reset() { down.Clear(); held.Clear(); tapped.Clear(); }
    }

    public enum RuntimePlatform { LinuxPlayer = 13, Android = 11 }
    public enum ThreadPriority { Low = 0, Normal = 2 }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class Application
    {
        static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");
        public static string persistentDataPath
        {
            get { return _persistentDataPath; }
            // Unity's persistentDataPath is read-only. Setting it here also drops the loaded
            // PlayerPrefs, so unsaved values are lost and the next read comes from
            // PlayerPrefs.json in the new folder.
            set { _persistentDataPath = value; PlayerPrefs.Reload(); }
        }
        public static string version = "1.0";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        /// <summary>The store that installed the app, as the platform reports it (null when unknown).</summary>
        public static string installerName;
        /// <summary>
        /// Always true in this stub, unlike Unity, where it is false in the editor outside play
        /// mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate = -1;
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
        /// <summary>Held: the addresses the game asked to open, and whether it asked to quit.</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitRequested;

        /// <summary>
        /// Only records the address, unlike Unity, which opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) { openedURLs.Add(url); }
        /// <summary>
        /// Only sets quitRequested, so the program keeps running and PlayerPrefs are not written.
        /// Unity closes the player and saves PlayerPrefs on quit.
        /// </summary>
        public static void Quit() { quitRequested = true; }

        internal static void Reset() { openedURLs.Clear(); quitRequested = false; }
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType = DeviceType.Desktop;
    }

    public static class Screen
    {
        public static bool fullScreen;
    }

    public static class QualitySettings
    {
        public static readonly string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int level = names.Length - 1;
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Mathf.Clamp(index, 0, names.Length - 1); }
        public static void IncreaseLevel(bool applyExpensiveChanges = false) { SetQualityLevel(level + 1); }
        public static void DecreaseLevel(bool applyExpensiveChanges = false) { SetQualityLevel(level - 1); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static void Save()
        {
            if (values == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
        internal static void Reload() { values = null; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, null); }

        /// <summary>Reads Resources/path.json; its "m_Script" names the asset's class where the caller gives none.</summary>
        static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue(path, out var cached)) return cached;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            string json = File.ReadAllText(file);
            string script = JsonNode.Parse(json)["m_Script"]?.GetValue<string>();
            if (script != null) type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script)).FirstOrDefault(t => t != null) ?? type;
            var asset = ScriptableObject.CreateInstance(type);
            JsonUtility.FromJsonOverwrite(json, asset);
            asset.name = Path.GetFileName(path);
            return loaded[path] = asset;
        }
        internal static void Clear() { loaded.Clear(); }
    }

    /// <summary>JSON of the serialized fields, as the engine writes it; bad JSON throws ArgumentException.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return ToNode(obj)?.ToJsonString() ?? "";
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            var obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonObject node;
            try { node = JsonNode.Parse(json) as JsonObject; }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (node == null) throw new ArgumentException("JSON must represent an object type.");
            Fill(node, objectToOverwrite);
        }

        static JsonNode ToNode(object value)
        {
            switch (value)
            {
                case null: return null;
                // A UnityEngine.Object is never serialized here. ToJson on one gives an empty
                // string, and fields holding one are left out. Unity writes a MonoBehaviour's or
                // ScriptableObject's fields and stores object references as instance IDs.
                case Object _: return null;
                case string s: return JsonValue.Create(s);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                case IList list: return new JsonArray(list.Cast<object>().Select(ToNode).ToArray());
            }
            if (value.GetType().IsPrimitive) return JsonSerializer.SerializeToNode(value);
            var obj = new JsonObject();
            foreach (var f in Serialization.Fields(value.GetType())) if (!typeof(Object).IsAssignableFrom(f.FieldType)) obj[f.Name] = ToNode(f.GetValue(value));
            return obj;
        }

        static void Fill(JsonObject node, object target)
        {
            foreach (var f in Serialization.Fields(target.GetType()))
                if (node.TryGetPropertyValue(f.Name, out var value) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(target, FromNode(value, f.FieldType));
        }

        static object FromNode(JsonNode node, Type type)
        {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            try
            {
                if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    var items = node.AsArray().Select(n => FromNode(n, element)).ToArray();
                    var array = Array.CreateInstance(element, items.Length);
                    Array.Copy(items, array, items.Length);
                    return type.IsArray ? array : Activator.CreateInstance(type, array);
                }
                if (type == typeof(string) || type.IsPrimitive || type.IsEnum) return node.Deserialize(type);
                var obj = Activator.CreateInstance(type, true);
                Fill(node.AsObject(), obj);
                return obj;
            }
            catch (Exception e) when (e is InvalidOperationException || e is JsonException || e is FormatException)
            {
                throw new ArgumentException("JSON value doesn't fit " + type.Name + ": " + e.Message);
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception)
        {
            // Besides printing, the exception is added to Engine.exceptions, which Unity's Debug
            // does not do.
            Engine.exceptions.Add(exception);
            Console.Error.WriteLine(exception);
        }
    }

    /// <summary>A web request over HttpClient; the stand-in completes it in the constructor.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        public string text { get; private set; }
        public string error { get; private set; }
        public override bool keepWaiting { get { return false; } }

        public WWW(string url) : this(url, null, null) { }
        /// <summary>
        /// Sends the request and waits for the answer inside the constructor, so the call blocks
        /// and keepWaiting is always false. Unity's WWW downloads in the background.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (var header in headers)
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value)) request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
            try
            {
                using (var response = client.Send(request))
                using (var stream = new MemoryStream())
                {
                    response.Content.ReadAsStream().CopyTo(stream);
                    text = Encoding.UTF8.GetString(stream.ToArray());
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is InvalidOperationException || e is System.Threading.Tasks.TaskCanceledException)
            {
                error = e.Message;
                text = "";
            }
        }
        public void Dispose() { }
    }
}
