// Stand-in for the Unity engine: the application, input, saved preferences, assets, audio and
// scene loading, each as small as the game's scripts use it.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath { get; set; } = "";
        public static string persistentDataPath { get; set; } = ".";
        /// <summary>The device's network state; the host sets it.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Input
    {
        private static readonly List<KeyCode> queuedKeys = new List<KeyCode>(), keys = new List<KeyCode>();
        private static int queuedTouches, touches;

        /// <summary>Queues a key press or a touch for the next frame alone.</summary>
        public static void QueueKey(KeyCode key) { queuedKeys.Add(key); }
        public static void QueueTouch() { queuedTouches++; }

        internal static void BeginFrame()
        {
            keys.Clear();
            keys.AddRange(queuedKeys);
            queuedKeys.Clear();
            touches = queuedTouches;
            queuedTouches = 0;
        }

        internal static void Clear() { queuedKeys.Clear(); queuedTouches = 0; BeginFrame(); }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static int touchCount { get { return touches; } }
        /// <summary>
        /// Whatever the index, this gives a touch that has just begun; Unity reports that touch's
        /// real state and throws for an index outside touchCount.
        /// </summary>
        public static Touch GetTouch(int index) { return new Touch { phase = TouchPhase.Began }; }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        internal static void Unload() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        /// <summary>
        /// Values reach the file only here, and Quit does not call it, while Unity also writes its
        /// preferences when the application quits.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return Engine.Resources.TryGetValue(path, out Object asset) ? asset as T : null;
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    /// <summary>The speaker's stand-in: a sound played is written to the log.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { Debug.Log("play " + clip.name); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the scene at the end of this frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) { Engine.AskSceneLoad(sceneName); }
    }
}
