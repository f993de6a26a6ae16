/*
 * Holds an automaton's grid as a flat row-major array whose width and height are chunk counts
 * times chunk sizes. The constructor copies the saved 2D start board into that array, centred, so
 * a smaller saved board is padded with zeros and a larger one is cropped. It then swaps the saved
 * board for an empty array of the new size, so the size properties report the new dimensions.
 * GetSaveableBoard copies the live cells back into that array for saving, and FillBoard overwrites
 * cells with randomly drawn states.
 */
using UnityEngine;

public class Board {

    BoardProperties boardProperties;
    int[] board;

    public int[] dirOrder = new int[] { 2, 3, 4, 5, 0, 1 };
    /// <summary>
    /// Entry i of dirArrX and entry i of dirArrZ together give one of six neighbour offsets.
    /// </summary>
    public int[] dirArrX = new int[] { 0, -1, -1, 0, 1, 1 };
    public int[] dirArrZ = new int[] { -1, 0, 1, 1, 0, -1 };


    public Board(CASave data) {
        boardProperties = data.boardProperties;
        SetBoard();
    }

    public bool IsHex {
        get { return boardProperties.isHex; }
    }

    public int neighborhoodSize {
        get { return boardProperties.neighborHoodSize; }
    }

    public int CurrBoardSize0 {
        get { return boardProperties.startBoard.GetLength(0); }
    }

    public int CurrBoardSize1 {
        get { return boardProperties.startBoard.GetLength(1); }
    }

    public int[] Values {
        get { return board; }
    }

    public float delayTime {
        get { return boardProperties.delayTime; }
        set { boardProperties.delayTime = value; }
    }

    public bool IsLargeBoard {
        get { return boardProperties.isLargeBoard; }
    }

    void SetBoard() {

        int xSize = CurrBoardSize0;
        int w = boardProperties.newWidthChunks * Metric.ChunkSizeW(IsLargeBoard);

        int ySize = CurrBoardSize1;
        int h = boardProperties.newHeightChunks * Metric.ChunkSizeH(IsLargeBoard);

        board = new int[w * h];

        // The half difference is rounded apart, so an odd difference pads one more column on the
        // right or crops one more on the left.
        int xStart = Mathf.FloorToInt((float)(w - xSize) / 2);
        // Example: w 10 and xSize 7 give xStart 1 and xEnd 2. With w 7 and xSize 10 they are -2
        // and -1, so columns 2 to 8 are copied.
        int xEnd = Mathf.CeilToInt((float)(w - xSize) / 2);

        int yBoardStart = Mathf.FloorToInt((float)(h - ySize) / 2);
        // A negative start means the saved board is taller, so its first rows are skipped. h 5 and
        // ySize 8 give start -2, copying rows 2 to 6.
        int yIndexStart = yBoardStart < 0 ? -yBoardStart : 0;
        // yStart is the running write index into board; a positive start first skips that many
        // blank rows.
        int yStart = yBoardStart > 0 ? w * yBoardStart : 0;
        int yEnd = yBoardStart < 0 ? h - yBoardStart : ySize;

        for (int y = yIndexStart; y < yEnd; y++) {
            if (xStart > 0) {
                // Skips the left padding of this row before copying.
                yStart += xStart;
            }
            int xIndex = xStart < 0 ? -xStart : 0;
            int xEndActual = xEnd < 0 ? xSize + xEnd : xSize;
            for (int x = xIndex; x < xEndActual; x++) {
                board[yStart++] = boardProperties.startBoard[x, y];
            }
            if (xEnd > 0) {
                // Skips the right padding so the next row starts at a multiple of w.
                yStart += xEnd;
            }
        }

        // Resizing here makes CurrBoardSize0 and CurrBoardSize1 equal w and h, which GetBoardVals
        // relies on to match board.Length.
        boardProperties.startBoard = new int[w,  h];
    }

    /// <summary>
    /// Unpacks the flat array with x varying fastest, the same order SetBoard wrote it in.
    /// </summary>
    int[,] GetBoardVals() {
        int[,] array = new int[CurrBoardSize0, CurrBoardSize1];
        int i = 0;
        for (int y = 0; y < CurrBoardSize1; y++) {
            for (int x = 0; x < CurrBoardSize0; x++) {
                array[x, y] = board[i++];
            }
        }
        return array;
    }

    /// <summary>
    /// Cells for which no state is drawn keep their value. With percents {0.2, 0.3}, a draw of 0.35
    /// gives state 1 and a draw of 0.7 leaves the cell unchanged.
    /// </summary>
    public void FillBoard(float[] percents) {
        float[] probabilityArr = SetupProbabilityArr(percents);

        for (int i = 0; i < board.Length; i++) {
            int val = GetRandomVal(probabilityArr);
            if (val > -1) {
                board[i] = val;
            }
        }
    }

    /// <summary>
    /// Turns shares into running totals, so {0.2, 0.3, 0.1} becomes {0.2, 0.5, 0.6}.
    /// </summary>
    float[] SetupProbabilityArr(float[] percents) {
        float[] probabilities = new float[percents.Length];

        float total = 0;
        for (int i = 0; i < percents.Length; i++) {
            total += percents[i];
            probabilities[i] = total;
        }

        if (total > 1.0f) {
            UnityEngine.Debug.Log("ERROR: should not let user input sum greater than 100% of board...");
        }

        return probabilities;
    }

    int GetRandomVal(float[] probabilityArr) {
        float rand = Random.value;

        // Needs at least one entry, since index 0 is read unguarded.
        if (rand < probabilityArr[0]) {
            return 0;
        }

        for (int i = 1; i < probabilityArr.Length; i++) {
            if (rand >= probabilityArr[i - 1] && rand < probabilityArr[i]) {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Refreshes startBoard from the live cells before handing back the properties object.
    /// </summary>
    public BoardProperties GetSaveableBoard() {

        boardProperties.startBoard = GetBoardVals();

        return boardProperties;
    }
}
