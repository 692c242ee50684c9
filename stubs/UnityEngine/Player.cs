// Stand-in for Unity's player services: Time (a fixed step per frame), Application (paths, platform, level loading),
// Screen, Input (a player's keys and touches, fed by the stand-in-only press/touch calls), PlayerPrefs (kept in a file)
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
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }

        internal static void advance(float step)
        {
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            unscaledTime += step;
            frameCount++;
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
        public static bool isPlaying { get { return true; } }
        public static string version { get; set; } = "1.0";
        public static bool isQuitting { get; private set; }

        public static string loadedLevelName { get { return UnityHost.loadedLevelName; } }
        public static void LoadLevel(string name) { UnityHost.requestScene(name, false); }
        public static void LoadLevel(int index) { }
        public static void LoadLevelAdditive(string name) { UnityHost.requestScene(name, true); }
        public static void Quit() { isQuitting = true; UnityHost.broadcast("OnApplicationQuit"); }
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class Screen
    {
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
        public static Touch[] touches { get { return _touches.ToArray(); } }

        /// <summary>Stand-in only: the player presses a key during the next frame.</summary>
        public static void pressKey(KeyCode key) { _down.Add(key); }
        /// <summary>Stand-in only: the player's mouse button goes down (down=true) or up at a screen position, for the next frame.</summary>
        public static void mouse(int button, bool down, Vector3 position)
        {
            mousePosition = position;
            if (down) { _mouseDown[button] = true; _mouseHeld[button] = true; }
            else { _mouseUp[button] = true; _mouseHeld[button] = false; }
        }
        /// <summary>Stand-in only: a finger touches the screen during the next frame.</summary>
        public static void touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            _touches.RemoveAll(t => t.fingerId == fingerId);
            _touches.Add(new Touch { fingerId = fingerId, position = position, phase = phase, tapCount = 1 });
        }

        internal static void endFrame()
        {
            _down.Clear();
            for (int i = 0; i < 3; i++) { _mouseDown[i] = false; _mouseUp[i] = false; }
            _touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < _touches.Count; i++) { Touch t = _touches[i]; if (t.phase == TouchPhase.Began) { t.phase = TouchPhase.Stationary; _touches[i] = t; } }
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

        public static void SetString(string key, string value) { values[key] = value; Save(); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return values.TryGetValue(key, out v) ? v : defaultValue; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { string v; int i; return values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue; }
        public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            string v; float f;
            return values.TryGetValue(key, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : defaultValue;
        }
        public static void DeleteAll() { values.Clear(); Save(); }
        public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(values)); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        public static void LoadScene(string name, LoadSceneMode mode) { UnityHost.requestScene(name, mode == LoadSceneMode.Additive); }
        public static bool UnloadScene(string name) { return UnityHost.unloadScene(name); }
    }
}
