// Stand-in for Unity's engine services (not rebuilt): time, input, logging, application and screen facts,
// PlayerPrefs in a file, Resources and scene loading through the host (UnityStandIn.Player).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityStandIn;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    public static class Time
    {
        /// <summary>
        /// Always one fixed frame step (1/60 s) here; Unity reports the measured length of the last
        /// frame.
        /// </summary>
        public static float deltaTime => Player.DeltaTime;
    }

    public enum KeyCode
    {
        None, Escape, UpArrow, DownArrow, LeftArrow, RightArrow, A, D, S, W
    }

    public static class Input
    {
        /// <summary>
        /// Keys come only from Player.PressKey: a key is down for one frame and up the next, never
        /// held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => Player.s_keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Player.s_keysUp.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Player.Print(string.Format("{0}", message));
        public static void LogError(object message) => Player.Print("Error: " + message);
    }

    public enum RuntimePlatform
    {
        LinuxEditor, Android
    }

    public enum SystemLanguage
    {
        English, Japanese, Korean, ChineseSimplified, ChineseTraditional
    }

    public enum NetworkReachability
    {
        NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static string dataPath => Player.DataPath;
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Player.PersistentDataPath);
                return Player.PersistentDataPath;
            }
        }
        public static string identifier => "com.studio.aos.maze";
        public static string version => "1.0";
        // The scripts run as in the editor's play mode (UNITY_EDITOR), which this player stands in for.
        public static RuntimePlatform platform => RuntimePlatform.LinuxEditor;
        /// <summary>
        /// Fixed here, like internetReachability and the identifier and version above; Unity reads
        /// these from the device and the player settings.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) => Player.Print("[Application] open URL " + url);

        /// <summary>
        /// Only saves the prefs and sets Player.IsQuitting, which ends Player.Wait; no
        /// OnApplicationQuit is sent, while a Unity player would send it and close.
        /// </summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            Player.Print("[Application] quit");
            Player.IsQuitting = true;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // A portrait phone's screen.
    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static float dpi = 420f;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static Resolution currentResolution => new Resolution { width = width, height = height };

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
        }
    }

    public static class SystemInfo
    {
        // Made once, then kept beside the player's data.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_values;
        static string s_file;

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_values == null || s_file != file)
                {
                    s_file = file;
                    s_values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                        : new Dictionary<string, JsonElement>();
                }
                return s_values;
            }
        }

        internal static void Forget() => s_values = null;

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = JsonSerializer.SerializeToElement(value);
        public static void SetString(string key, string value) => Values[key] = JsonSerializer.SerializeToElement(value);

        public static void Save() => File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Values));
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Resources
    {
        // A TextAsset is read from Assets/Resources/PATH.txt; a GameObject is a prefab the start code registered.
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset))
            {
                string file = Path.Combine(Application.dataPath, "Resources", path + ".txt");
                return File.Exists(file) ? (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
            }
            return Player.LoadPrefab(path) as T;
        }
    }

    public static class RectTransformUtility
    {
        // Screen points are canvas units with the origin at the bottom-left.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera, pivot, rotation and scale are ignored and the result is always true;
            // Unity returns false when the point cannot be projected onto the rectangle's plane.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // As in Unity, the scene is loaded at the end of the frame.
        public static void LoadScene(string sceneName) => Player.RequestScene(sceneName);
    }
}
