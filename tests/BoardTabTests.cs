using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BoardTabTests {

    static Game Open(string preset) {
        Game game = new Game();
        game.Do("click Load CA", "click " + preset);
        return game;
    }

    // Enters manual draw mode, picks the brush for a state and touches each cell.
    static void Draw(Game game, int state, params (int x, int y)[] cells) {
        if (!Camera.main.GetComponent<CameraScript>().DrawModeForManual) {
            game.Do("click Draw");
        }
        game.Do("click BrushOption#" + (state + 1));
        foreach (var cell in cells) {
            game.TouchCell(cell.x, cell.y);
        }
    }

    static string Sprite(string button) {
        return Game.All().First(go => go.name == button).GetComponent<Image>().sprite.name;
    }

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
        Game game = Open("Game Of Life");
        Draw(game, 1, (23, 40), (24, 40), (25, 40));
        game.Do("click Play");
        Assert.Equal("Pause", Sprite("Play"));

        game.Do("wait 0.45");
        Assert.Equal(new[] { (23, 40), (24, 40), (25, 40) }, Ones());
        game.Do("wait 0.05");
        Assert.Equal(new[] { (24, 39), (24, 40), (24, 41) }, Ones());
        game.Do("wait 0.5");
        Assert.Equal(new[] { (23, 40), (24, 40), (25, 40) }, Ones());

        game.Do("click Play", "wait 2");
        Assert.Equal("Play", Sprite("Play"));
        Assert.Equal(new[] { (23, 40), (24, 40), (25, 40) }, Ones());
    }

    [Fact]
    public void WireWorldHeadMovesAlongTheWireWithItsTail() {
        Game game = Open("Wire World");
        Draw(game, 3, (20, 30), (21, 30), (22, 30), (23, 30), (24, 30));
        Draw(game, 2, (20, 30));
        Draw(game, 1, (21, 30));
        game.Do("click Play", "wait 0.5");
        int[,] board = Game.Board();
        Assert.Equal(new[] { 3, 2, 1, 3, 3 }, Enumerable.Range(20, 5).Select(x => board[x, 30]));
    }

    [Fact]
    public void BriansBrainOnCellFadesThenTurnsOff() {
        Game game = Open("Brians Brain");
        Draw(game, 2, (10, 30));
        game.Do("click Play", "wait 0.5");
        Assert.Equal(1, Game.Board()[10, 30]);
        game.Do("wait 0.5");
        Assert.Equal(0, Game.Board()[10, 30]);
    }

    [Fact]
    public void MooreCountsDiagonalsVonNeumannDoesNotAndTheEdgeDoesNotWrap() {
        Game game = Open("Game Of Life");
        (int, int)[] shape = { (10, 31), (9, 30), (11, 31), (47, 20), (47, 21), (47, 22) };
        Draw(game, 1, shape);
        game.Do("click Play", "wait 0.5", "click Play");
        int[,] board = Game.Board();
        Assert.Equal(1, board[10, 30]);
        Assert.Equal(1, board[46, 21]);
        Assert.Equal(0, board[0, 21]);

        game.Do("click Undo", "click Properties", "click Von Neumann", "click Board", "click Play", "wait 0.5");
        Assert.Equal(0, Game.Board()[10, 30]);
    }

    [Fact]
    public void HexBoardCountsTheSixOffsetNeighbours() {
        Game game = new Game();
        CASave save = new CASave("Hex", 2, 2, true);
        save.states.Add(new StateSave { name = "On", g = 1 });
        var one = new List<ConditionSave> { new ConditionSave { state = 1, operation = 0, quantity = 1 } };
        save.rules.Add(new RuleSave { start = 0, end = 1, conditions = one });
        save.boardProperties.startBoard[10, 11] = 1;
        save.boardProperties.startBoard[20, 0] = 1;
        DataManager.data.OpenCA(save);
        game.Do("click Play", "wait 0.5");
        var odd = new[] { (10, 10), (11, 10), (9, 11), (10, 11), (11, 11), (10, 12), (11, 12) };
        var edge = new[] { (19, 0), (20, 0), (21, 0), (19, 1), (20, 1) };
        Assert.Equal(odd.Concat(edge).OrderBy(c => c.Item2).ThenBy(c => c.Item1), Ones());
    }

    [Fact]
    public void FastForwardStepsEveryFrameUntilPressedAgain() {
        Game game = Open("Game Of Life");
        Draw(game, 1, (23, 40), (24, 40), (25, 40));
        game.Do("click FastForward");
        Assert.Equal("FastForwardSelected", Sprite("FastForward"));
        Assert.Equal("Pause", Sprite("Play"));
        Assert.Equal(new[] { (24, 39), (24, 40), (24, 41) }, Ones());
        game.Do("wait 0.015625");
        Assert.Equal(new[] { (23, 40), (24, 40), (25, 40) }, Ones());

        game.Do("click FastForward", "wait 0.25");
        Assert.Equal("FastForward", Sprite("FastForward"));
        Assert.Equal(new[] { (23, 40), (24, 40), (25, 40) }, Ones());
    }

    [Fact]
    public void UndoRestoresTheBoardFromWhenTheRunStarted() {
        Game game = Open("Game Of Life");
        Draw(game, 1, (23, 40), (24, 40), (25, 40), (30, 60));
        game.Do("click FastForward", "wait 0.1", "click Undo");
        Assert.Equal(new[] { (23, 40), (24, 40), (25, 40), (30, 60) }, Ones());
        Assert.Equal("Play", Sprite("Play"));
        Assert.Equal("FastForward", Sprite("FastForward"));
        Assert.False(Game.Manager().IsFastForwarding());
        game.Do("wait 1");
        Assert.Equal(4, Ones().Length);
    }
}
