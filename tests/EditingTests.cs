/*
 * Tests editing a CA. It covers centring of odd-sized saved boards, the States, Rules and
 * Properties tabs, the options and save-as popups, a save-and-reload round trip across a restart,
 * and refusal of a save file holding another type. While a tab is open, the tests read the CA
 * being edited through TabMenu.EditData. Once back on the board, they read the running cells
 * through Game.Board.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditingTests {

    [Theory]
    [InlineData(47, 80, 0, 0)]   // one column short: padded on the right
    [InlineData(49, 80, -1, 0)]  // one column over: cropped on the left
    [InlineData(48, 81, 0, -1)]  // one row over
    [InlineData(48, 79, 0, 0)]   // one row short
    public void SetBoardKeepsAnOddlySizedSavedBoardCentred(int width, int height, int shiftX, int shiftY) {
        // A CASave(…, 3, 5, …) gives a 48 × 80 board, the size Values is compared at, and the
        // saved array is centred on it. When the saved size is off by one, padding goes to the
        // high x or y end and cropping takes from the low end.
        new Game();
        CASave save = new CASave("Odd", 3, 5, false);
        save.boardProperties.startBoard = new int[width, height];
        save.boardProperties.startBoard[1, 1] = 1;
        save.boardProperties.startBoard[width - 2, height - 2] = 2;
        Board board = new Board(save);

        int[] expected = new int[48 * 80];
        // Values is flat, indexed x + y * 48. For width 49, the marker at (1, 1) moves to (0, 1),
        // index 48, and (47, 78) moves to (46, 78).
        expected[1 + shiftX + (1 + shiftY) * 48] = 1;
        expected[width - 2 + shiftX + (height - 2 + shiftY) * 48] = 2;
        Assert.Equal(expected, board.Values);
    }

    static CASave Edit() {
        return Game.Find<TabMenu>().EditData;
    }

    /// <summary>
    /// Colour of the board texture at pixel (x, y); the test reads cell (24, 40) from the same
    /// pixel.
    /// </summary>
    static Color Pixel(int x, int y) {
        return ((Texture2D)Game.Find<CAGrid>().GetComponent<Renderer>().material.mainTexture).GetPixel(x, y);
    }

    [Fact]
    public void LeavingTheBoardPausesItAndReturningRedrawsTheEdits() {
        Game game = Game.Open("Game Of Life");
        game.Draw(1, (23, 40), (24, 40), (25, 40));
        // Opening States pauses the run, and the board's grid object is gone until Board is
        // clicked.
        game.Do("click Play", "click States");
        Assert.True(Game.Manager().Paused);
        Assert.Null(Game.Find<CAGrid>());
        game.Do("click Color#2", "slide Red 1");
        Assert.Equal(1f, Edit().states[1].r);

        game.Do("click Board");
        // Color#2 edits state 1; with red set to 1 the cell shows (1, 1, 0). (23, 40) still being
        // set means no step ran in between.
        Assert.Equal(new Color(1, 1, 0), Pixel(24, 40));
        Assert.Equal(1, Game.Board()[23, 40]);
        Assert.Equal("Play", Game.Named("Play").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void StatesAreAddedRenamedRecolouredAndRemoved() {
        Game game = Game.Open("Game Of Life");
        game.Do("click States", "click Add State", "click Board");
        game.Draw(1, (10, 40));
        game.Draw(2, (11, 40));
        game.Do("click States");
        // The counter read before Add State seeds the new colour as HSV: hue counter × 0.618034
        // mod 1, saturation 0.5, value 1. Blue then overrides only b.
        int counter = Edit().currColorCounter;
        game.Do("click Add State", "type StateName#4 Fire", "click Color#4", "slide Blue 0.25");
        StateSave added = Edit().states[3];
        Color golden = Color.HSVToRGB(counter * 0.618034f % 1, 0.5f, 1);
        Assert.Equal(("Fire", golden.r, golden.g, 0.25f), (added.name, added.r, added.g, added.b));

        // Removing state 1 renumbers the states above it: (11, 40) drops from 2 to 1, (10, 40)
        // falls to 0, and the brush index ends at 1. Every rule's start, end and condition state
        // then reads 0.
        game.Do("click Remove#2");
        Assert.Equal(new[] { "Off", "State2", "Fire" }, Edit().states.Select(s => s.name));
        Assert.Equal(new[] { (0, 0), (0, 0) }, Edit().rules.Select(r => (r.start, r.end)));
        Assert.All(Edit().rules.SelectMany(r => r.conditions), c => Assert.Equal(0, c.state));
        Assert.Equal((0, 1), (Edit().boardProperties.startBoard[10, 40], Edit().boardProperties.startBoard[11, 40]));
        Assert.Equal(1, Game.Manager().BrushIndex);

        // Three Removes with three states leave one state, so the last state is kept. The board
        // then offers a single brush.
        game.Do("click Remove", "click Remove", "click Remove");
        Assert.Single(Edit().states);
        game.Do("click Board");
        Assert.Single(Game.All(), go => go.name == "BrushOption(Clone)");
    }

    [Fact]
    public void EditedRulesDriveTheSimulation() {
        Game game = Game.Open("Game Of Life");
        game.Draw(1, (23, 40));
        game.Do("click Rules", "click Remove", "click Remove", "click Add Rule", "click Add Rule", "click Remove#2");
        Assert.Single(Edit().rules);

        // Lists opened low on the screen run upwards, so the last state, On, is listed first.
        game.Do("click Expand", "click End", "click StateOption#1", "click Add Condition", "click State", "click StateOption#1",
            "click Quantity");
        // Quantity offers nine counts, 0 to 8, for the square board's neighbours.
        Assert.Equal(9, Game.All().Count(go => go.name == "Option(Clone)"));
        // Adding a condition while a row's list is open closes the list first.
        game.Do("click 1", "click Operation", "click Add Condition");
        Assert.NotNull(Game.Named("LogicSlot(Clone)"));
        game.Do("click Logic", "click OR", "click Operation#2");
        // Operation#2 opens the second condition's list of six operations.
        Assert.Equal(6, Game.All().Count(go => go.name == "Option(Clone)"));
        game.Do("click Background");
        Assert.Null(Game.Named("Option(Clone)"));
        // Logic 1 is OR, the same index that RuleEngineTests checks.
        Assert.Equal(1, Edit().rules[0].logic);

        game.Do("click RemoveCondition#2");
        Assert.Null(Game.Named("LogicSlot(Clone)"));
        RuleSave rule = Edit().rules[0];
        Assert.Equal((0, 1, 1, 1), (rule.start, rule.end, rule.conditions.Single().state, rule.conditions.Single().quantity));

        game.Do("click Board", "click Play", "wait 0.5");
        // The single rule turns an Off cell On when exactly one neighbour is On, and nothing turns
        // cells off. The seed at (23, 40) plus its eight neighbours makes nine.
        Assert.Equal(9, Game.Board().Cast<int>().Sum());
    }

    [Fact]
    public void HexRulesCountUpToSixNeighbours() {
        Game game = new Game();
        game.Do("click New CA", "click Hexagonal", "click New Hexagonal CA", "click Rules", "click Add Rule", "click Expand",
            "click Add Condition", "click Quantity");
        // A hexagonal board offers seven counts, 0 to 6, and no neighbourhood choice.
        Assert.Equal(7, Game.All().Count(go => go.name == "Option(Clone)"));
        Assert.Null(Game.Named("NeighbourhoodProperty(Clone)"));
    }

    [Fact]
    public void PropertiesResizeAroundTheCentreRenameAndSetTheDelay() {
        Game game = Game.Open("Game Of Life");
        game.Draw(1, (24, 40));
        game.Do("click Properties", "slide Width 4", "slide Height 4", "slide Delay 1", "type NameField Bigger", "click Board");
        // Width 4 gives 64 cells (Width 2 gives 32 on the main menu). Resizing keeps the centre:
        // 48 → 64 adds 8 columns on each side and 80 → 64 drops 8 rows from each side, so (24, 40)
        // moves to (32, 32).
        Assert.Equal((64, 64), (Game.Manager().Grid.Width, Game.Manager().Grid.Height));
        Assert.Equal(1, Game.Board()[32, 32]);
        Assert.Equal("Bigger", Game.Manager().GetCurrentSaveName());

        game.Draw(1, (31, 32), (33, 32));
        // With Delay 1, the step falls between 0.9 s and 1.0 s: the row's end at (33, 32) is still
        // there, then gone.
        game.Do("click Play", "wait 0.9");
        Assert.Equal(1, Game.Board()[33, 32]);
        game.Do("wait 0.1");
        Assert.Equal(0, Game.Board()[33, 32]);
    }

    static bool DrawAllowed() {
        return Camera.main.GetComponent<CameraScript>().DrawAllowed;
    }

    [Fact]
    public void OptionsMenuClosesSettlesAndReturnsToTheMainMenu() {
        Game game = Game.Open("Game Of Life");
        game.Do("click More");
        // The options popup blocks drawing, and Close, Backdrop and Settings → Done each allow it
        // again.
        Assert.False(DrawAllowed());
        game.Do("click Close");
        Assert.True(DrawAllowed());
        game.Do("click More", "click Backdrop");
        Assert.True(DrawAllowed());
        Assert.Null(Game.Named("OptionsPopup(Clone)"));
        game.Do("click More", "click Settings", "click Done");
        Assert.True(DrawAllowed());
        Assert.Null(Game.Named("SettingsPopup(Clone)"));

        game.Do("click More", "click Main Menu");
        Assert.Equal(new[] { "New CA", "Load CA", "Instructions", "Settings", "Quit" }, Game.Texts());
        Assert.Null(Game.Named("SquareCA(Clone)"));
    }

    [Fact]
    public void SaveAsRefusesEmptyNamesAsksBeforeReplacingAndLetsTheBoardDrawAgain() {
        Game game = Game.Open("Game Of Life");
        // An empty name is refused and the save popup stays open.
        game.Do("click More", "click Save As", "type NameField", "click Save");
        Assert.NotNull(Game.Named("SavePopup"));
        // A taken name asks first, and Cancel keeps the typed name in the field.
        game.Do("type NameField Wire World", "click Save", "click Cancel");
        Assert.Equal("Wire World", Game.All().Last(go => go.name == "NameField").GetComponent<InputField>().text);

        game.Do("type NameField Copy", "click Save");
        // A new name saves, closes the popup, and lets the board draw and open Fill again.
        Assert.Null(Game.Named("SaveAsPopup(Clone)"));
        Assert.Contains("Copy", DataManager.data.GetLoadableNames());
        game.Draw(1, (24, 40));
        Assert.Equal(1, Game.Board()[24, 40]);
        game.Do("click Fill");
        Assert.NotNull(Game.Named("FillPopup(Clone)"));
    }

    [Fact]
    public void SavedCAComesBackTheSameAfterARestart() {
        Game game = Game.Open("Brians Brain");
        game.Do("click States", "click Add State", "click Rules", "click Add Rule", "click Board");
        game.Draw(3, (20, 40));
        // The pinch changes the camera view, so the view is part of what must come back after the
        // restart.
        game.Do("pinch 540 960 3", "click More", "click Save");
        CASave saved = Game.Manager().GetSaveableData();

        game = game.Restart();
        game.Do("click Load CA", "click Brians Brain");
        CASave loaded = Game.Manager().GetSaveableData();
        Assert.Equal(saved.states.Select(s => s.name), loaded.states.Select(s => s.name));
        Assert.Equal(saved.rules.Select(r => (r.start, r.end, r.logic, r.conditions.Count)),
            loaded.rules.Select(r => (r.start, r.end, r.logic, r.conditions.Count)));
        Assert.Equal(saved.boardProperties.startBoard, loaded.boardProperties.startBoard);
        Assert.Equal(3, loaded.boardProperties.startBoard[20, 40]);
        Assert.Equal(saved.cameraProperties, loaded.cameraProperties);
    }

    [Fact]
    public void SaveFileWithAForeignTypeIsRefused() {
        string dir = Directory.CreateTempSubdirectory("ca-test").FullName;
        using (FileStream file = File.Create(Path.Combine(dir, "CASaves.dat"))) {
            new BinaryFormatter().Serialize(file, new List<System.Version> { new System.Version(1, 0) });
        }
        // Player.Start is called directly because Game's constructor asserts that Host.Errors is
        // empty. Here the refusal is expected in Host.Errors, as a SerializationException naming
        // System.Version.
        Player.Start(dir);
        Assert.Contains(Host.Errors, e => e is SerializationException && e.Message.Contains("System.Version"));
    }
}
