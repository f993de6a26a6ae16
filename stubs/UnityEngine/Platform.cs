// Stand-in for Unity's Application, PlayerPrefs (kept in a file under persistentDataPath) and
// touch Input, which the host sets frame by frame.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public static class Application {
        /// <summary>
        /// Defaults to the working directory, unlike Unity's per-application folder.
        /// </summary>
        public static string persistentDataPath { get; internal set; } = Directory.GetCurrentDirectory();

        public static void Quit() {
            Host.QuitRequested = true;
        }
    }

    public static class PlayerPrefs {
        static Dictionary<string, int> ints;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, int> Ints {
            get {
                if (loadedFrom != FilePath) {
                    loadedFrom = FilePath;
                    ints = new Dictionary<string, int>();
                    if (File.Exists(FilePath)) {
                        foreach (string line in File.ReadAllLines(FilePath)) {
                            int split = line.LastIndexOf('=');
                            ints[line.Substring(0, split)] = int.Parse(line.Substring(split + 1));
                        }
                    }
                }
                return ints;
            }
        }

        public static bool HasKey(string key) => Ints.ContainsKey(key);

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) => Ints.TryGetValue(key, out int value) ? value : defaultValue;

        /// <summary>
        /// Each SetInt writes the file at once, where Unity may hold changes until Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) {
            Ints[key] = value;
            var lines = new List<string>();
            foreach (var pair in ints) {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, lines);
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input {
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];
    }
}
