using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scene as the player builds it, in a fresh data folder, driven by the player's commands.
/// </summary>
public class Game {
    public readonly string DataPath;
    public Player Player;

    public Game(string dataPath = null) {
        DataPath = dataPath ?? Directory.CreateTempSubdirectory("ca-test").FullName;
        Player = Player.Start(DataPath);
        Assert.Empty(Host.Errors);
    }

    /// <summary>Runs player commands; each must find its target and raise no error.</summary>
    public string Do(params string[] commands) {
        string output = "";
        foreach (string command in commands) {
            string printed = Player.Execute(command);
            Assert.False(printed.StartsWith("?"), command + ": " + printed);
            Assert.Empty(Host.Errors);
            output += printed;
        }
        return output;
    }

    public static Game Open(string preset) {
        Game game = new Game();
        game.Do("click Load CA", "click " + preset);
        return game;
    }

    /// <summary>Enters manual draw mode, picks the brush for a state and touches each cell.</summary>
    public void Draw(int state, params (int x, int y)[] cells) {
        if (!Camera.main.GetComponent<CameraScript>().DrawModeForManual) {
            Do("click Draw");
        }
        Do("click BrushOption#" + (state + 1));
        foreach (var cell in cells) {
            TouchCell(cell.x, cell.y);
        }
    }

    public static GameObject Named(string name) {
        return All().FirstOrDefault(go => go.name == name);
    }

    public Game Restart() {
        return new Game(DataPath);
    }

    public static IEnumerable<GameObject> All() {
        return Player.Visible(Host.Roots.ToArray(), false);
    }

    public static T Find<T>() where T : Component {
        return All().Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    public static string[] Texts() {
        return All().Select(go => go.GetComponent<UnityEngine.UI.Text>()).Where(t => t != null).Select(t => t.text).ToArray();
    }

    /// <summary>The open board's cells, indexed [x, y].</summary>
    public static int[,] Board() {
        return Manager().GetSaveableData().boardProperties.startBoard;
    }

    public static CAManager Manager() {
        return (CAManager)typeof(DataManager).GetField("manager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(DataManager.data);
    }

    /// <summary>Touches the centre of cell (x, y) of the open board.</summary>
    public void TouchCell(int x, int y) {
        Camera cam = Camera.main;
        float unitsPerPixel = cam.orthographicSize * 2 / Screen.height;
        float sx = Screen.width / 2f + (x + 0.5f - cam.transform.position.x) / unitsPerPixel;
        float sy = Screen.height / 2f + (y + 0.5f - cam.transform.position.y) / unitsPerPixel;
        Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "touch {0} {1}", sx, sy));
    }
}
