/*
 * Drives the board tab through Game's player commands (click, wait, slide, touch, pinch) and
 * checks the outcome in the open board's cells, button sprite names, visible texts and the
 * camera's view. Each test starts its own Game, a player in a fresh temporary data folder, so
 * presets and settings begin at their defaults. Restart reuses that folder, so saved data carries
 * over. Simulation steps are timed with real waits between commands.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BoardTabTests {

    // A Game of Life blinker in its two phases.
    static readonly (int, int)[] Row = { (23, 40), (24, 40), (25, 40) };
    /// <summary>
    /// Row turned about its middle cell (24, 40). Both arrays list cells by y and then x, which is
    /// the order Ones returns, so the two compare directly.
    /// </summary>
    static readonly (int, int)[] Column = { (24, 39), (24, 40), (24, 41) };

    /// <summary>
    /// Reads a button's state from its sprite name: the Play button shows "Pause" while the board
    /// runs. A name that matches no object makes Named return null, which ends in a
    /// NullReferenceException.
    /// </summary>
    static string Sprite(string button) {
        return Game.Named(button).GetComponent<Image>().sprite.name;
    }

    /// <summary>
    /// The outer loop runs over rows (y), so the result is sorted by y and then x. GetLength(0) is
    /// the width because the board is indexed [x, y].
    /// </summary>
    static (int, int)[] Ones() {
        int[,] board = Game.Board();
        var ones = new List<(int, int)>();
        for (int y = 0; y < board.GetLength(1); y++) {
            for (int x = 0; x < board.GetLength(0); x++) {
                if (board[x, y] == 1) {
                    ones.Add((x, y));
                }
            }
        }
        return ones.ToArray();
    }

    [Fact]
    public void PlayRunsAGameOfLifeBlinkerOneGenerationEachDelay() {
        Game game = Game.Open("Game Of Life");
        game.Draw(1, Row);
        game.Do("click Play");
        Assert.Equal("Pause", Sprite("Play"));

        // A step lands between 0.45 s and 0.5 s after Play. The row is still there at 0.45 s, has
        // become the column at 0.5 s, and is back to the row after another 0.5 s.
        game.Do("wait 0.45");
        Assert.Equal(Row, Ones());
        game.Do("wait 0.05");
        Assert.Equal(Column, Ones());
        game.Do("wait 0.5");
        Assert.Equal(Row, Ones());

        // A second click on Play pauses the run. The icon returns to Play, and 2 s of waiting
        // leave the row unchanged.
        game.Do("click Play", "wait 2");
        Assert.Equal("Play", Sprite("Play"));
        Assert.Equal(Row, Ones());
    }

    [Fact]
    public void WireWorldHeadMovesAlongTheWireWithItsTail() {
        Game game = Game.Open("Wire World");
        game.Draw(3, (20, 30), (21, 30), (22, 30), (23, 30), (24, 30));
        // A later touch with another brush replaces the cell's state, so x = 20 and 21 end as 2
        // and 1.
        game.Draw(2, (20, 30));
        game.Draw(1, (21, 30));
        game.Do("click Play", "wait 0.5");
        int[,] board = Game.Board();
        // After one step, 1 has moved from x = 21 to 22 and 2 from 20 to 21, and x = 20 is back to
        // 3. State 1 leads, 2 trails it, and trailing cells return to wire.
        Assert.Equal(new[] { 3, 2, 1, 3, 3 }, Enumerable.Range(20, 5).Select(x => board[x, 30]));
    }

    [Fact]
    public void BriansBrainOnCellFadesThenTurnsOff() {
        Game game = Game.Open("Brians Brain");
        game.Draw(2, (10, 30));
        game.Do("click Play", "wait 0.5");
        Assert.Equal(1, Game.Board()[10, 30]);
        game.Do("wait 0.5");
        Assert.Equal(0, Game.Board()[10, 30]);
    }

    [Fact]
    public void MooreCountsDiagonalsVonNeumannDoesNotAndTheEdgeDoesNotWrap() {
        Game game = Game.Open("Game Of Life");
        (int, int)[] shape = { (10, 31), (9, 30), (11, 31), (47, 20), (47, 21), (47, 22) };
        // (9, 30) and (10, 31) touch (10, 30) on its sides, and (11, 31) touches it diagonally, so
        // it has three live neighbours only under Moore. The column at x = 47 sits on the right
        // edge of the 48-wide board; its middle row grows to (46, 21) but does not wrap to (0,
        // 21).
        game.Draw(1, shape);
        game.Do("click Play", "wait 0.5", "click Play");
        int[,] board = Game.Board();
        Assert.Equal(1, board[10, 30]);
        Assert.Equal(1, board[46, 21]);
        Assert.Equal(0, board[0, 21]);

        // Undo brings back the drawn shape. Under Von Neumann, (10, 30) then has only its two side
        // neighbours and stays 0.
        game.Do("click Undo", "click Properties", "click Von Neumann", "click Board", "click Play", "wait 0.5");
        Assert.Equal(0, Game.Board()[10, 30]);
    }

    [Fact]
    public void HexBoardCountsTheSixOffsetNeighbours() {
        Game game = new Game();
        // One added state, On, and one rule: Off becomes On when exactly one neighbour is On
        // (operation 0 is equality). On has no rule, so both seeds stay On.
        CASave save = new CASave("Hex", 2, 2, true);
        save.states.Add(new StateSave { name = "On", g = 1 });
        var one = new List<ConditionSave> { new ConditionSave { state = 1, operation = 0, quantity = 1 } };
        save.rules.Add(new RuleSave { start = 0, end = 1, conditions = one });
        save.boardProperties.startBoard[10, 11] = 1;
        save.boardProperties.startBoard[20, 0] = 1;
        DataManager.data.OpenCA(save);
        game.Do("click Play", "wait 0.5");
        // Odd row y = 11: (10, 11) counts x and x + 1 in the rows above and below, plus x ± 1 in
        // its own row, which makes six neighbours.
        var odd = new[] { (10, 10), (11, 10), (9, 11), (10, 11), (11, 11), (10, 12), (11, 12) };
        // Row 0 is even, so (20, 0) counts x − 1 and x in the row below. With no row above and no
        // wrapping, it has four neighbours.
        var edge = new[] { (19, 0), (20, 0), (21, 0), (19, 1), (20, 1) };
        Assert.Equal(odd.Concat(edge).OrderBy(c => c.Item2).ThenBy(c => c.Item1), Ones());
    }

    [Fact]
    public void FastForwardStepsEveryFrameUntilPressedAgain() {
        Game game = Game.Open("Game Of Life");
        game.Draw(1, Row);
        game.Do("click FastForward");
        // FastForward steps once at the click itself, so the row is already the column. It also
        // selects its own icon and shows Pause on Play.
        Assert.Equal("FastForwardSelected", Sprite("FastForward"));
        Assert.Equal("Pause", Sprite("Play"));
        Assert.Equal(Column, Ones());
        game.Do("wait 0.015625");
        Assert.Equal(Row, Ones());

        // A second press stops fast-forward, and no step happens in the following 0.25 s.
        game.Do("click FastForward", "wait 0.25");
        Assert.Equal("FastForward", Sprite("FastForward"));
        Assert.Equal(Row, Ones());

        // Leaving for the States tab and coming back ends fast-forward.
        game.Do("click FastForward", "click States", "click Board");
        Assert.False(Game.Manager().IsFastForwarding());
    }

    [Fact]
    public void UndoRestoresTheBoardFromWhenTheRunStarted() {
        Game game = Game.Open("Game Of Life");
        game.Draw(1, (23, 40), (24, 40), (25, 40), (30, 60));
        // Fast-forward runs for 0.1 s. Undo then restores the drawn cells, stops the run and
        // resets both icons.
        game.Do("click FastForward", "wait 0.1", "click Undo");
        Assert.Equal(new[] { (23, 40), (24, 40), (25, 40), (30, 60) }, Ones());
        Assert.Equal("Play", Sprite("Play"));
        Assert.Equal("FastForward", Sprite("FastForward"));
        Assert.False(Game.Manager().IsFastForwarding());
        // Any Game of Life step would kill the lone cell at (30, 60), so four live cells after 1 s
        // show that nothing ran.
        game.Do("wait 1");
        Assert.Equal(4, Ones().Length);
    }

    static int Count(int state) {
        return Game.Board().Cast<int>().Count(v => v == state);
    }

    static Color ColorOf(string name) {
        return Game.Named(name).GetComponent<Image>().color;
    }

    [Fact]
    public void FillMenuCapsTheSharesScalesThemByTheTotalAndFills() {
        Game game = Game.Open("Brians Brain");
        game.Do("click Fill", "click Fill");
        Assert.Single(Game.All(), go => go.name == "FillPopup(Clone)");
        Assert.Equal(3, Game.All().Count(go => go.name == "FillOption(Clone)"));

        // Share#3 asks for 0.5, but only 0.3 is left after Share#2's 0.7, so it is held at 0.3.
        // Each text gives a share and that share times Total: 70% × 0.5 = 35% for Fading.
        game.Do("slide Share#2 0.7", "slide Share#3 0.5", "slide Total 0.5");
        Assert.Equal(0.3f, Game.All().Where(go => go.name == "Share").ElementAt(2).GetComponent<Slider>().value, 5);
        Assert.Contains("70% Fading(35% total) ", Game.Texts());
        Assert.Contains("30% On(15% total) ", Game.Texts());
        Assert.Contains("0.0% Unused(0.0% total)", Game.Texts());

        game.Do("click Fill#2");
        Assert.DoesNotContain(Game.All(), go => go.name == "FillPopup(Clone)");
        // Fill#2 is the popup's own Fill button. The 48 × 80 board has 3840 cells: 35% is 1344 and
        // 15% is 576. Each count is accepted within 150 either way.
        Assert.InRange(Count(1), 1344 - 150, 1344 + 150);
        Assert.InRange(Count(2), 576 - 150, 576 + 150);
        game.Draw(1, (5, 40));
        Assert.Equal(1, Game.Board()[5, 40]);
    }

    [Fact]
    public void FillMenuCancelAndBackdropCloseWithoutFilling() {
        Game game = Game.Open("Brians Brain");
        // Both ways of closing discard the chosen shares: no cell ends in state 2, and Fill still
        // opens a popup afterwards.
        game.Do("click Fill", "slide Share#3 1", "click Cancel", "click Fill", "slide Share#3 1", "click Backdrop");
        Assert.DoesNotContain(Game.All(), go => go.name == "FillPopup(Clone)");
        Assert.Equal(0, Count(2));
        game.Do("click Fill");
        Assert.Single(Game.All(), go => go.name == "FillPopup(Clone)");
    }

    [Fact]
    public void ChoosingABrushMovesTheIndicatorAndColoursTheDrawButton() {
        Game game = Game.Open("Brians Brain");
        Assert.Equal(3, Game.All().Count(go => go.name == "BrushOption(Clone)"));
        // BrushOption#3 is state 2's brush. Its panel entry, the third child, gains the indicator
        // as its only child.
        game.Do("click Draw", "click BrushOption#3");
        Assert.Equal("BrushOption(Clone)", Game.Find<BrushOptionPanel>().transform.GetChild(2).name);
        Assert.Equal(1, Game.Find<BrushOptionPanel>().transform.GetChild(2).childCount);
        game.Do("click Move");
        Assert.Equal(new Color(1, 0, 0), ColorOf("Draw(Clone)"));
    }

    [Fact]
    public void ManualDrawModeDrawsAndMoveModePans() {
        Game game = Game.Open("Game Of Life");
        CameraScript cam = Camera.main.GetComponent<CameraScript>();
        // In move mode a drag pans the view instead of drawing, leaving wPosPercent below 0.5.
        game.Do("touch 540 960 640 960");
        Assert.Equal(0, Count(1));
        Assert.True(cam.CamProperties.wPosPercent < 0.5f);

        // With the state-1 brush in draw mode, the same drag marks two cells, and the brush panel
        // is fully shown.
        game.Do("click Draw", "click BrushOption#2", "touch 540 960 640 960");
        Assert.Equal(2, Count(1));
        Assert.Equal(1f, Game.Named("BrushOptions").GetComponent<CanvasGroup>().alpha);

        game.Do("touch 540 300", "touch 540 1800");
        Assert.Equal(2, Count(1));
    }

    [Fact]
    public void AutomaticDrawingDrawsWithOneFingerAndTheButtonOnlyTogglesTheBrushes() {
        Game game = new Game();
        game.Do("click Settings", "click Automatic", "click Done", "click Load CA", "click Game Of Life");
        CanvasGroup brushes = Game.Named("BrushOptions").GetComponent<CanvasGroup>();
        float shownBefore = brushes.alpha;
        // In automatic mode the Draw button only shows or hides the brush panel. There is still
        // exactly one Draw button.
        game.Do("click Draw");
        Assert.NotEqual(shownBefore, brushes.alpha);
        Assert.Single(Game.All(), go => go.name == "Draw(Clone)");
        game.Do("click BrushOption#2", "touch 540 960");
        Assert.Equal(1, Count(1));
    }

    [Fact]
    public void PinchZoomsAndTheViewIsKeptAcrossTabsAndSaves() {
        Game game = Game.Open("Game Of Life");
        CameraScript cam = Camera.main.GetComponent<CameraScript>();
        float fullSize = Camera.main.orthographicSize;
        game.Do("pinch 540 960 2", "touch 540 960 600 900");
        CameraProperties view = cam.CamProperties;
        Assert.True(view.zoomPercent > 0);
        Assert.True(Camera.main.orthographicSize < fullSize);

        // The view survives a tab switch. After Save it is stored with the CA and comes back when
        // the preset is loaded after a restart; the camera is fetched again because the scene is
        // new.
        game.Do("click States", "click Board");
        Assert.Equal(view, cam.CamProperties);
        game.Do("click More", "click Save");

        game = game.Restart();
        game.Do("click Load CA", "click Game Of Life");
        Assert.Equal(view, Camera.main.GetComponent<CameraScript>().CamProperties);
    }
}
