// Stand-in for the Unity engine's runtime services: Application (persistentDataPath from the
// GAME_DATA_PATH setting), Debug (to the console), PlayerPrefs (kept in a file across runs),
// Resources, Screen, Input (touches set by the caller), SceneManager and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer, Android }
    public enum ThreadPriority { Low, Normal }

    public static class Application
    {
        /// <summary>The save folder: the GAME_DATA_PATH environment setting, else ./SaveData.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "SaveData");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Always Android here, whatever the host; Unity reports the platform the player actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitRequested;
        /// <summary>
        /// Only records the address in openedURLs; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { openedURLs.Add(url); }
        /// <summary>
        /// Only sets quitRequested; in a Unity player the application closes.
        /// </summary>
        public static void Quit() { quitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => LogError(e);
    }

    /// <summary>Kept in PlayerPrefs.json in the save folder, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }
        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }

    /// <summary>Assets by path. What the build does not hold is art: a blank placeholder of the
    /// asked type, named after the path.</summary>
    public static class Resources
    {
        public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object
        {
            if (assets.TryGetValue(path, out Object o)) return o as T;
            if (typeof(T) == typeof(AudioClip) || typeof(T) == typeof(Sprite) || typeof(T) == typeof(Texture2D) || typeof(T) == typeof(Material))
            {
                T blank = (T)Activator.CreateInstance(typeof(T), true);
                blank.name = Path.GetFileName(path);
                return blank;
            }
            return null;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 and assignable here; in Unity these are read-only and report the
        /// real screen size.
        /// </summary>
        public static int width = 1080, height = 1920;
    }

    public enum TouchPhase { Began, Moved, Stationary }
    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Input as the device would give it; the start example and tests set the touches.</summary>
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    /// <summary>
    /// The arguments are dropped here; Unity's RangeAttribute keeps them as its min and max fields.
    /// </summary>
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class ContextMenu : Attribute { public ContextMenu(string name) { } }
    public class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type t, Type t2) { } }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single exists here, and LoadPending treats every load as Single; Unity also offers
    /// Additive.
    /// </summary>
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; }
        public Scene(string name) { this.name = name; }
    }

    /// <summary>Scenes in the build are builders registered with AddToBuild: loading one destroys the
    /// objects of the scene before (not those kept with DontDestroyOnLoad), runs the builder and raises
    /// sceneLoaded, at the start of the next frame. A scene not in the build is refused with an error,
    /// as by the engine.</summary>
    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        static readonly Dictionary<string, Action> builds = new Dictionary<string, Action>();
        static readonly List<(string, AsyncOperation)> pending = new List<(string, AsyncOperation)>();
        static string active = "";
        /// <summary>Every scene the game asked for, loaded or refused.</summary>
        public static readonly List<string> requested = new List<string>();

        public static void AddToBuild(string name, Action build) { builds[name] = build; }
        public static Scene GetActiveScene() => new Scene(active);

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => LoadSceneAsync(name, mode);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            requested.Add(name);
            if (!builds.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add((name, op));
            return op;
        }

        internal static void LoadPending()
        {
            foreach (var (name, op) in pending.ToArray())
            {
                pending.Remove((name, op));
                Scene old = GetActiveScene();
                foreach (GameObject go in GameObject.live.ToArray())
                    if (go.transform.parent == null && !go.dontDestroyOnLoad) go.DestroyNow();
                if (old.name != "") sceneUnloaded?.Invoke(old);
                active = name;
                Time.LevelLoaded();
                builds[name]();
                op.Complete();
                sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
            }
        }

        internal static void Reset() { pending.Clear(); requested.Clear(); builds.Clear(); active = ""; sceneLoaded = null; sceneUnloaded = null; }
    }
}
