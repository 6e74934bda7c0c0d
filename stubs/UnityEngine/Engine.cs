// Stand-in for Unity's services: Time, Screen, Input (set by the host for one frame), Debug (to the console),
// Application.OpenURL (prints the address in place of a browser), JsonUtility (Newtonsoft.Json), Resources,
// PlayerPrefs (a JSON file in the working directory), AudioSource (prints what it plays in place of a sound
// device), textures (StbImageSharp decodes), Animator (records the state it plays), AnimationCurve, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        // Every frame of the host is this long.
        public static float deltaTime = 0.02f;
        public static float unscaledDeltaTime => deltaTime;
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public enum KeyCode { Escape, LeftArrow, RightArrow, S, W }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta;
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static readonly HashSet<int> mouseButtons = new HashSet<int>();

        // A key the host presses is down, and held, for one frame.
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => mouseButtons.Contains(button);

        internal static void Clear()
        {
            keys.Clear();
            mouseButtons.Clear();
            mouseScrollDelta = default;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public static class Resources
    {
        static readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();

        // A TextAsset is Resources/<path>.json beside the program; all art is missing, so a blank placeholder named by its path.
        public static T Load<T>(string path) where T : Object
        {
            if (path == null)
                return null;
            if (!loaded.TryGetValue((typeof(T), path), out var asset))
            {
                if (typeof(T) == typeof(TextAsset))
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                    asset = File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } : null;
                }
                else
                    asset = (Object)Activator.CreateInstance(typeof(T), true);
                if (asset != null)
                    asset.name = path;
                loaded[(typeof(T), path)] = asset;
            }
            return (T)asset;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.json";
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values =>
            values ??= File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(file)) : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void DeleteAll() => Values.Clear();
        public static void Save() => File.WriteAllText(file, JsonConvert.SerializeObject(Values));
    }

    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Data that does not decode leaves the texture 8x8, as Unity does.
        public bool LoadImage(byte[] data)
        {
            try
            {
                var image = StbImageSharp.ImageResult.FromMemory(data);
                width = image.Width;
                height = image.Height;
                return true;
            }
            catch (Exception)
            {
                width = height = 8;
                return false;
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() => Console.WriteLine("Sound: " + clip?.name);
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Console.WriteLine("Sound: " + clip?.name);
    }

    // The effect plays each time its object is enabled, as with Play On Awake.
    public class ParticleSystem : MonoBehaviour
    {
        public int plays;

        void OnEnable() => plays++;
        internal override string Show() => " plays=" + plays;
    }

    public class Animator : Behaviour
    {
        public string state;

        public void Rebind() => state = null;
        public void Play(string stateName) => state = stateName;
        public void Play(int stateNameHash) => state = "#" + stateNameHash;
        internal override string Show() => " animator=" + (state ?? "-") + (enabled ? "" : " (off)");
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class AnimationCurve
    {
        float timeStart, valueStart, timeEnd, valueEnd;
        bool empty = true;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd, empty = false };

        // A curve with no keys is 0 everywhere.
        public float Evaluate(float time) => empty ? 0 : Mathf.Lerp(valueStart, valueEnd, Mathf.InverseLerp(timeStart, timeEnd, time));
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}
