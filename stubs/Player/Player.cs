// Stand-in for the Unity player: builds the scene's three objects (main camera, DataManager, main
// menu), reads one command a line, runs a frame after each and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Player {

    public static void Main(string[] args) {
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ca-editor");
        for (int i = 0; i + 1 < args.Length; i++) {
            if (args[i] == "--data") {
                data = args[i + 1];
            }
        }
        Player player = Start(data);
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit") {
            Console.Write(player.Execute(line));
        }
    }

    /// <summary>
    /// An empty scene with saves and preferences under dataPath, its three objects, and one frame.
    /// </summary>
    public static Player Start(string dataPath) {
        Directory.CreateDirectory(dataPath);
        Host.Reset(dataPath);
        Prefabs prefabs = Prefabs.Build();

        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>().orthographic = true;
        camera.AddComponent<CameraScript>();

        DataManager dataManager = new GameObject("DataManager").AddComponent<DataManager>();
        dataManager.HexCAPrefab = prefabs.HexCA;
        dataManager.SquareCAPrefab = prefabs.SquareCA;
        dataManager.TabMenuPrefab = prefabs.TabMenu;

        UnityEngine.Object.Instantiate(prefabs.MainMenu);
        Host.RunFrame();
        return new Player();
    }

    /// <summary>
    /// Runs one command and returns what it prints.
    /// </summary>
    public string Execute(string line) {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) {
            return "";
        }
        string rest = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0]) {
            case "show":
                Host.RunFrame();
                return Show();
            case "click":
                return Act<Button>(rest, b => b.onClick.Invoke());
            case "type":
                string target = rest.StartsWith("\"") ? rest.Substring(1, Math.Max(rest.IndexOf('"', 1) - 1, 0)) : words.Length > 1 ? words[1] : "";
                string typed = rest.Substring(Math.Min(rest.Length, target.Length + (rest.StartsWith("\"") ? 2 : 0))).Trim();
                return Act<InputField>(target, f => f.text = typed);
            case "slide":
                return Act<Slider>(rest.Substring(0, Math.Max(rest.LastIndexOf(' '), 0)), s => s.value = Number(words[words.Length - 1]));
            case "touch":
                for (int i = 1; i + 1 < words.Length; i += 2) {
                    var at = new Vector2(Number(words[i]), Number(words[i + 1]));
                    var from = i > 1 ? new Vector2(Number(words[i - 2]), Number(words[i - 1])) : at;
                    TouchPhase phase = i == 1 ? TouchPhase.Began : i + 2 >= words.Length ? TouchPhase.Ended : TouchPhase.Moved;
                    Host.SetTouches(Finger(0, at, at - from, phase));
                    Host.RunFrame();
                }
                return "";
            case "pinch":
                Pinch(new Vector2(Number(words[1]), Number(words[2])), Number(words[3]));
                return "";
            case "wait":
                for (int i = Mathf.RoundToInt(Number(words[1]) / Host.FrameTime); i > 0; i--) {
                    Host.RunFrame();
                }
                return "";
            default:
                Host.RunFrame();
                return "? unknown command: " + words[0] + "\n";
        }
    }

    // Two fingers 200 pixels apart about the point spread to 200 x factor, one frame each.
    void Pinch(Vector2 centre, float factor) {
        var half = new Vector2(100, 0);
        var spread = half * factor;
        Host.SetTouches(Finger(0, centre - half, Vector2Zero, TouchPhase.Began), Finger(1, centre + half, Vector2Zero, TouchPhase.Began));
        Host.RunFrame();
        Host.SetTouches(Finger(0, centre - spread, half - spread, TouchPhase.Moved), Finger(1, centre + spread, spread - half, TouchPhase.Moved));
        Host.RunFrame();
        Host.SetTouches(Finger(0, centre - spread, Vector2Zero, TouchPhase.Ended), Finger(1, centre + spread, Vector2Zero, TouchPhase.Ended));
        Host.RunFrame();
    }

    static readonly Vector2 Vector2Zero = new Vector2(0, 0);

    static Touch Finger(int id, Vector2 at, Vector2 delta, TouchPhase phase) {
        return new Touch { fingerId = id, position = at, deltaPosition = delta, phase = phase };
    }

    static float Number(string word) {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Finds T (an object's name, with or without "(Clone)", or the text shown on it or on its
    /// child; T#N is the N-th match in screen order), acts on it and runs a frame.
    /// </summary>
    string Act<T>(string target, Action<T> action) where T : Component {
        int n = 1;
        int hash = target.LastIndexOf('#');
        if (hash > 0 && int.TryParse(target.Substring(hash + 1), out n)) {
            target = target.Substring(0, hash);
        } else {
            n = 1;
        }
        var matches = new List<T>();
        foreach (GameObject go in Visible(Host.Roots, true)) {
            T found = Matches(go, target) ? go.GetComponentInParent<T>() : null;
            if (found != null && !matches.Contains(found)) {
                matches.Add(found);
            }
        }
        if (matches.Count < n) {
            Host.RunFrame();
            return string.Format("? no {0} '{1}'{2}\n", typeof(T).Name, target, n > 1 ? " #" + n : "");
        }
        Host.Guard(() => action(matches[n - 1]));
        Host.RunFrame();
        return "";
    }

    static bool Matches(GameObject go, string target) {
        Text text = go.GetComponent<Text>();
        InputField field = go.GetComponent<InputField>();
        return go.name == target || go.name == target + "(Clone)" || (text != null && text.text == target)
            || (field != null && field.text == target);
    }

    // Active objects in screen order; for input, none under a group that blocks no raycasts.
    public static IEnumerable<GameObject> Visible(IEnumerable<GameObject> objects, bool forInput) {
        foreach (GameObject go in objects) {
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (!go.activeSelf || (forInput && group != null && !group.blocksRaycasts)) {
                continue;
            }
            yield return go;
            foreach (GameObject child in Visible(Children(go), forInput)) {
                yield return child;
            }
        }
    }

    static IEnumerable<GameObject> Children(GameObject go) {
        for (int i = 0; i < go.transform.childCount; i++) {
            yield return go.transform.GetChild(i).gameObject;
        }
    }

    /// <summary>
    /// The screen as text: active objects as an indented tree with what a user sees, and each board
    /// as a grid of letters, top row first, with a legend of its colours.
    /// </summary>
    public string Show() {
        var output = new StringBuilder();
        foreach (GameObject root in Host.Roots.ToArray()) {
            ShowObject(root, 0, output);
        }
        return output.ToString();
    }

    static bool ShowObject(GameObject go, int depth, StringBuilder output) {
        if (!go.activeSelf) {
            return false;
        }
        var line = new StringBuilder(new string(' ', depth * 2) + go.name);
        Text text = go.GetComponent<Text>();
        InputField field = go.GetComponent<InputField>();
        Slider slider = go.GetComponent<Slider>();
        Image image = go.GetComponent<Image>();
        CanvasGroup group = go.GetComponent<CanvasGroup>();
        Renderer renderer = go.GetComponent<Renderer>();
        if (text != null) {
            line.Append(" \"" + text.text.Replace("\n", " / ") + "\"" + Tint(text.color));
        }
        if (field != null) {
            line.Append(" [" + field.text + "]");
        }
        if (slider != null) {
            line.Append(string.Format(CultureInfo.InvariantCulture, " <{0} of {1}..{2}>", slider.value, slider.minValue, slider.maxValue));
        }
        if (go.GetComponent<Button>() != null) {
            line.Append(" (button)");
        }
        if (image != null) {
            line.Append((image.sprite != null ? " sprite=" + image.sprite.name : "") + Tint(image.color));
        }
        if (group != null && group.alpha == 0) {
            line.Append(" (hidden)");
        }
        int mark = output.Length;
        output.AppendLine(line.ToString());
        bool shown = line.ToString().Trim() != go.name || depth == 0;
        if (renderer != null && renderer.material.mainTexture is Texture2D texture) {
            ShowTexture(texture, depth + 1, output);
            shown = true;
        }
        foreach (GameObject child in Children(go)) {
            shown |= ShowObject(child, depth + 1, output);
        }
        if (!shown) {
            output.Length = mark;
        }
        return shown;
    }

    static string Tint(Color c) {
        return c.r == 1 && c.g == 1 && c.b == 1 && c.a == 1 ? "" : " " + Hex(c);
    }

    static string Hex(Color c) {
        string hex = "#" + Byte(c.r) + Byte(c.g) + Byte(c.b);
        return c.a == 1 ? hex : hex + Byte(c.a);
    }

    static string Byte(float f) {
        return Mathf.RoundToInt(Mathf.Clamp01(f) * 255).ToString("X2");
    }

    static void ShowTexture(Texture2D texture, int depth, StringBuilder output) {
        var letters = new List<string>();
        var rows = new StringBuilder();
        for (int y = texture.height - 1; y >= 0; y--) {
            rows.Append(new string(' ', depth * 2));
            for (int x = 0; x < texture.width; x++) {
                string hex = Hex(texture.GetPixel(x, y));
                if (!letters.Contains(hex)) {
                    letters.Add(hex);
                }
                rows.Append((char)('A' + letters.IndexOf(hex)));
            }
            rows.AppendLine();
        }
        output.AppendLine(string.Format("{0}board {1}x{2}: {3}", new string(' ', depth * 2), texture.width, texture.height,
            string.Join("  ", letters.Select((hex, i) => (char)('A' + i) + " " + hex))));
        output.Append(rows);
    }
}
