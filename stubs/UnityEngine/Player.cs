// Stand-in for Unity's player services: Time (a fixed step per frame), Application (paths, platform, level loading),
// Screen, Input (a player's keys and mouse, fed by the stand-in-only press/mouse calls; no touches), PlayerPrefs (kept in a file)
// and UnityEngine.SceneManagement.SceneManager.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch _clock = Stopwatch.StartNew();
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }

        /// <summary>
        /// Time moves only when the host calls this with a fixed step, never by elapsed wall time
        /// as Unity's frame time does; realtimeSinceStartup still follows the real clock.
        /// </summary>
        internal static void advance(float step)
        {
            deltaTime = step * timeScale;
            time += deltaTime;
        }
        internal static void reset() { timeScale = 1f; }
    }

    public static class Application
    {
        static string _dataPath;
        /// <summary>src/Assets of the game, found above the running program unless set.</summary>
        public static string dataPath
        {
            get
            {
                if (_dataPath != null) return _dataPath;
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets"))) return _dataPath = Path.Combine(d.FullName, "src", "Assets");
                return _dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            }
            set { _dataPath = value; }
        }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        static string _persistentDataPath;
        public static string persistentDataPath
        {
            get { if (_persistentDataPath == null) { _persistentDataPath = Path.Combine(Path.GetTempPath(), "GarnoVik"); Directory.CreateDirectory(_persistentDataPath); } return _persistentDataPath; }
            set { _persistentDataPath = value; Directory.CreateDirectory(value); }
        }
        /// <summary>The stand-in runs as the editor would.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
        /// <summary>
        /// Always true here, while Unity's is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        public static string loadedLevelName { get { return UnityHost.loadedLevelName; } }
        public static void LoadLevel(string name) { UnityHost.requestScene(name, false); }
        public static void LoadLevelAdditive(string name) { UnityHost.requestScene(name, true); }
        /// <summary>
        /// Only logs the address; Unity opens it in the system's handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed defaults that callers may set; Unity's report the current window size and cannot
        /// be assigned.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        static readonly List<Touch> _touches = new List<Touch>();
        static readonly bool[] _mouseHeld = new bool[3], _mouseDown = new bool[3], _mouseUp = new bool[3];

        public static Vector3 mousePosition { get; set; }
        public static bool anyKeyDown { get { return _down.Count > 0 || _mouseDown.Any(b => b); } }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return _mouseDown[button]; }
        public static bool GetMouseButton(int button) { return _mouseHeld[button]; }
        public static bool GetMouseButtonUp(int button) { return _mouseUp[button]; }
        public static int touchCount { get { return _touches.Count; } }
        public static Touch GetTouch(int index) { return _touches[index]; }

        /// <summary>Stand-in only: the player presses a key during the next frame.</summary>
        public static void pressKey(KeyCode key) { _down.Add(key); }
        /// <summary>Stand-in only: the player's mouse button goes down (down=true) or up at a screen position, for the next frame.</summary>
        public static void mouse(int button, bool down, Vector3 position)
        {
            mousePosition = position;
            if (down) { _mouseDown[button] = true; _mouseHeld[button] = true; }
            else { _mouseUp[button] = true; _mouseHeld[button] = false; }
        }

        internal static void endFrame()
        {
            _down.Clear();
            for (int i = 0; i < 3; i++) { _mouseDown[i] = false; _mouseUp[i] = false; }
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;
        static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, string> values
        {
            get
            {
                if (_values == null)
                    _values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                return _values;
            }
        }
        /// <summary>Stand-in only: forgets what was read, so the next read comes from the file (after a change of persistentDataPath).</summary>
        public static void reload() { _values = null; }

        /// <summary>
        /// Each change writes the whole file right away; Unity keeps changes in memory until Save
        /// or quitting.
        /// </summary>
        public static void SetString(string key, string value) { values[key] = value; Save(); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return values.TryGetValue(key, out v) ? v : defaultValue; }
        public static void DeleteAll() { values.Clear(); Save(); }
        public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(values)); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static bool UnloadScene(string name) { return UnityHost.unloadScene(name); }
    }
}
