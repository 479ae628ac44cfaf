// Stand-in for the Unity engine (UnityEngine): not the engine, a plain replacement so the game's scripts build and run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + Text(message));
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + Text(message));
        private static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    public static class Random
    {
        private static System.Random rng = new System.Random();

        /// <summary>
        /// Reseeding gives a repeatable sequence, but it comes from System.Random, so the numbers
        /// differ from what Unity yields for the same seed.
        /// </summary>
        public static void InitState(int seed) => rng = new System.Random(seed);

        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    }

    public static class Application
    {
        private static string dataPath;

        public static string persistentDataPath
        {
            // Unity builds this path from the company and product names; here it is
            // UNITY_PERSISTENT_DATA_PATH or SaveData beside the program.
            get => dataPath ??= string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"))
                ? Path.Combine(AppContext.BaseDirectory, "SaveData") : Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        }
    }

    // Keeps its values in a plain text file: one "type<TAB>key<TAB>value" entry a line.
    public static class PlayerPrefs
    {
        private static string filePath;
        private static string loadedFrom;
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static string FilePath
        {
            get => filePath ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.prefs");
            set => filePath = value;
        }

        private static Dictionary<string, object> Data
        {
            get
            {
                string path = FilePath;
                if (loadedFrom != path)
                {
                    loadedFrom = path;
                    Values.Clear();
                    foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length != 3)
                            continue;
                        string key = Regex.Unescape(parts[1]), raw = Regex.Unescape(parts[2]);
                        if (parts[0] == "i" && int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                            Values[key] = i;
                        else if (parts[0] == "f" && float.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                            Values[key] = f;
                        else if (parts[0] == "s")
                            Values[key] = raw;
                    }
                }
                return Values;
            }
        }

        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetFloat(string key, float value) => Data[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        /// <summary>
        /// Nothing reaches the file except through this call; Unity also writes pending values when
        /// the application quits, which this stub never does.
        /// </summary>
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, object> e in Data)
            {
                string type = e.Value is int ? "i" : e.Value is float ? "f" : "s";
                string raw = e.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(e.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(e.Key)).Append('\t').Append(Escape(raw)).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, sb.ToString());
        }

        // Read back with Regex.Unescape.
        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
    }

    public struct LayerMask
    {
        private static string[] names;

        /// <summary>
        /// With no TagManager.asset beside the program, every name, even "Default", gives -1,
        /// whereas Unity always knows its built-in layers.
        /// </summary>
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName);

        // Layer names from Unity's ProjectSettings/TagManager.asset, copied next to the program by the build.
        private static string[] Names
        {
            get
            {
                if (names != null)
                    return names;
                var list = new List<string>();
                string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset");
                if (File.Exists(path))
                {
                    bool inLayers = false;
                    foreach (string raw in File.ReadAllLines(path))
                    {
                        string line = raw.Trim();
                        if (!inLayers)
                            inLayers = line == "layers:";
                        else if (line.StartsWith("-"))
                            list.Add(line.Substring(1).Trim());
                        else
                            break;
                    }
                }
                return names = list.ToArray();
            }
        }
    }

    // Driven by the host: Unity's reading side plus host setters.
    public static class Input
    {
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        private static readonly HashSet<string> Pressed = new HashSet<string>();
        private static readonly HashSet<int> MousePressed = new HashSet<int>();

        public static string[] JoystickNames { get; set; } = new string[0];
        /// <summary>
        /// An axis that was never set reads 0 here; Unity throws for an axis name not defined in
        /// its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out float v) ? v : 0f;
        /// <summary>
        /// Returns the same host-set value as GetAxis, whereas Unity's raw axis skips smoothing.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetButtonDown(string buttonName) => Pressed.Contains(buttonName);
        public static bool GetMouseButtonDown(int button) => MousePressed.Contains(button);
        public static string[] GetJoystickNames() => JoystickNames ?? new string[0];

        // Host side (not Unity API).
        public static void SetAxis(string name, float value) => Axes[name] = value;
        public static void PressButton(string name) => Pressed.Add(name);
        public static void PressMouseButton(int button) => MousePressed.Add(button);

        internal static void EndFrame()
        {
            Pressed.Clear();
            MousePressed.Clear();
        }

        public static void Reset()
        {
            Axes.Clear();
            EndFrame();
            JoystickNames = new string[0];
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// Only the length is kept; channels and stream are ignored and the clip holds no samples.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    // Keeps play state; a non-looping source stops once its clip's length has played.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float time;
        [NonSerialized] private bool playing;
        [NonSerialized] private bool paused;

        public bool isPlaying => playing;

        public void Play() => (playing, paused, time) = (true, false, 0f);
        public void Stop() => (playing, paused, time) = (false, false, 0f);
        public void Pause() => (paused, playing) = (paused || playing, false);
        public void UnPause() => (playing, paused) = (playing || paused, false);

        internal override void EngineOnEnable()
        {
            if (playOnAwake && clip != null)
                Play();
        }

        internal override void EngineOnDisable() => Stop();

        internal override void EngineTick(float deltaTime)
        {
            if (!playing || clip == null)
                return;
            // Negative pitch still moves time forward here, while Unity plays the clip backwards.
            time += deltaTime * Math.Abs(pitch);
            if (time >= clip.length)
            {
                if (loop && clip.length > 0f)
                    time %= clip.length;
                else
                    Stop();
            }
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}
