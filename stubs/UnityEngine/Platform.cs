// Stand-in for UnityEngine's platform services: Time, PlayerPrefs (kept in a file), Application,
// Screen, Input, Debug and SceneManager. A plain replacement written for this project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; private set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
        public static float realtimeSinceStartup { get; internal set; }

        /// <summary>
        /// Time of the frames run, not scaled: it stands still in the background.
        /// </summary>
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }

        internal static void Reset()
        {
            deltaTime = smoothDeltaTime = realtimeSinceStartup = unscaledTime = unscaledDeltaTime = 0;
            timeScale = 1;
        }

        internal static void Advance(float frameTime)
        {
            realtimeSinceStartup += frameTime;
            unscaledTime += frameTime;
            unscaledDeltaTime = frameTime;
            deltaTime = frameTime * timeScale;
            smoothDeltaTime = smoothDeltaTime == 0 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
        }
    }

    /// <summary>
    /// Saved to a file under Application.persistentDataPath on every change, so it lasts between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        internal static void Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath))
                return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');
                values[parts[1]] = parts[0] == "int" ? int.Parse(parts[2], CultureInfo.InvariantCulture) : (object)float.Parse(parts[2], CultureInfo.InvariantCulture);
            }
        }

        static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in values)
                lines.Add((pair.Value is int ? "int" : "float") + "\t" + pair.Key + "\t" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            File.WriteAllLines(FilePath, lines);
        }

        public static bool HasKey(string key) => values.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
            Save();
        }
    }

    public enum RuntimePlatform { Android }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;

        /// <summary>
        /// The app's version, a setting of the project.
        /// </summary>
        public static string version = "1.0";

        public static int targetFrameRate;

        /// <summary>
        /// A folder under the user's local data folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "pixel-ball");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            Host.Print("open URL " + url);
        }

        public static void Quit()
        {
            Host.Quit();
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum KeyCode { Escape, S }

    public static class Input
    {
        /// <summary>
        /// True during the one frame the key went down in.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => Host.keysDown.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Print("log " + message);
        }

        public static void LogError(object message)
        {
            Host.Print("error " + message);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        /// <summary>
        /// The host's part: the scene of that name is built by this code.
        /// </summary>
        public static void Register(string sceneName, Action build)
        {
            scenes[sceneName] = build;
        }

        /// <summary>
        /// At the end of the frame every object is destroyed and the scene is built again.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Host.Print("load scene " + sceneName);
            Host.pendingScene = sceneName;
        }
    }
}
