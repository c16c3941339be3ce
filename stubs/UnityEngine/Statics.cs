// Unity engine stand-in: Time, Debug, Application, Input, Screen, SystemInfo, PlayerPrefs (a file under
// persistentDataPath), Resources (JSON files filling ScriptableObjects), Random, GUI and Gizmos (draw nothing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Print(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Host.Print("[Warning] " + message);
        public static void LogError(object message) => Host.Print("[Error] " + message);
        /// <summary>
        /// Does nothing in this stub, unlike Unity, where Debug.Break pauses the editor.
        /// </summary>
        public static void Break() { }
        public static void DebugBreak() { }
    }

    public static class Application
    {
        static string persistentPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Path.GetTempPath(), "Assembly-CSharp-persistent");

        public static bool isEditor { get; internal set; }
        /// <summary>
        /// Always true here, unlike Unity, which gives false in edit mode.
        /// </summary>
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistentPath); return persistentPath; }
            internal set => persistentPath = value;
        }
        public static void OpenURL(string url)
        {
            Host.OpenedUrls.Add(url);
            Host.Print("[OpenURL] " + url);
        }
        /// <summary>
        /// Writes no file in this stub, unlike Unity, which saves a PNG image under the filename.
        /// </summary>
        public static void CaptureScreenshot(string filename) => Host.Print("[CaptureScreenshot] " + filename + " (nothing is rendered)");
    }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Input
    {
        internal static bool buttonDown, buttonUp, buttonHeld;
        internal static readonly HashSet<string> keys = new HashSet<string>();
        internal static readonly HashSet<string> keysDown = new HashSet<string>();
        public static Vector3 mousePosition { get; internal set; }
        public static DeviceOrientation deviceOrientation { get; internal set; }
        /// <summary>
        /// Only button 0 ever reports here; Unity also reports the right and middle buttons as 1
        /// and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && buttonDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && buttonUp;
        public static bool GetMouseButton(int button) => button == 0 && buttonHeld;
        public static bool GetKey(string name) => keys.Contains(name);
        public static bool GetKeyDown(string name) => keysDown.Contains(name);
        internal static readonly List<Touch> touches = new List<Touch>();
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];

        internal static void Reset()
        {
            buttonDown = buttonUp = buttonHeld = false;
            keys.Clear();
            keysDown.Clear();
            touches.Clear();
            mousePosition = Vector3.zero;
            deviceOrientation = DeviceOrientation.Unknown;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; internal set; } = "Desktop";
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> prefs;
        static bool dirty;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, JsonElement>();
                return prefs;
            }
        }

        static void Set(string key, object value)
        {
            Prefs[key] = JsonSerializer.SerializeToElement(value);
            dirty = true;
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) { dirty |= Prefs.Remove(key); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) =>
            Prefs.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Prefs.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Prefs.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
            dirty = false;
        }

        internal static void Flush() { if (dirty) Save(); }
        internal static void Unload() { prefs = null; dirty = false; }
    }

    public static class Resources
    {
        /// <summary>
        /// Any type other than a ScriptableObject, TextAsset, Texture or Texture2D gives null here,
        /// while Unity loads any asset type; a request for Object returns the file's raw bytes as a
        /// TextAsset.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (string folder in Host.ResourceFolders)
            {
                string file = Path.Combine(folder, path + ".json");
                if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && File.Exists(file))
                {
                    var so = (ScriptableObject)Activator.CreateInstance(systemTypeInstance, true);
                    so.name = Path.GetFileName(path);
                    using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
                    JsonFill.Fill(so, doc.RootElement);
                    return so;
                }
                string any = Directory.Exists(Path.Combine(folder, Path.GetDirectoryName(path) ?? ""))
                    ? Directory.GetFiles(Path.Combine(folder, Path.GetDirectoryName(path) ?? ""), Path.GetFileName(path) + ".*").FirstOrDefault()
                    : null;
                if (any == null) continue;
                if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
                    return new TextAsset(File.ReadAllBytes(any)) { name = Path.GetFileName(path) };
                if (systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(Texture))
                {
                    var tex = new Texture2D(2, 2) { name = Path.GetFileName(path) };
                    tex.LoadImage(File.ReadAllBytes(any));
                    return tex;
                }
            }
            return null;
        }

        public static Object[] FindObjectsOfTypeAll(Type type) =>
            Host.TypedArray(type, Host.AllObjects.Where(o => type.IsInstanceOfType(o) && o).ToList());
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with a fixed 0, so every run draws the same sequence, unlike Unity, which seeds
        /// its generator differently at each start.
        /// </summary>
        static System.Random rng = new System.Random(0);
        internal static void Seed(int seed) => rng = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        /// <summary>
        /// Never returns max, since NextDouble stays below 1, unlike Unity's float Range, which can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public static void Label(Rect position, string text) => Host.DrawCalls++;
        public static bool Button(Rect position, string text) { Host.DrawCalls++; return Host.GuiButton(text); }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) => Host.DrawCalls++;
        public static bool Button(string text, params GUILayoutOption[] options) { Host.DrawCalls++; return Host.GuiButton(text); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) => Host.DrawCalls++;
        public static void DrawWireCube(Vector3 center, Vector3 size) => Host.DrawCalls++;
    }
}
