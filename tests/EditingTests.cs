using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditingTests {

    static GameObject Named(string name) {
        return Game.All().FirstOrDefault(go => go.name == name);
    }

    [Theory]
    [InlineData(47, 80, 0, 0)]   // one column short: padded on the right
    [InlineData(49, 80, -1, 0)]  // one column over: cropped on the left
    [InlineData(48, 81, 0, -1)]  // one row over
    [InlineData(48, 79, 0, 0)]   // one row short
    public void SetBoardKeepsAnOddlySizedSavedBoardCentred(int width, int height, int shiftX, int shiftY) {
        new Game();
        CASave save = new CASave("Odd", 3, 5, false);
        save.boardProperties.startBoard = new int[width, height];
        save.boardProperties.startBoard[1, 1] = 1;
        save.boardProperties.startBoard[width - 2, height - 2] = 2;
        Board board = new Board(save);

        int[] expected = new int[48 * 80];
        expected[1 + shiftX + (1 + shiftY) * 48] = 1;
        expected[width - 2 + shiftX + (height - 2 + shiftY) * 48] = 2;
        Assert.Equal(expected, board.Values);
    }
}
