using UnityEngine;

/// <summary>
/// The board view on the CA prefabs: one texture pixel a cell, coloured by its state, and the
/// simulation tick. Cell (x, y) covers world x..x+1, y..y+1; hex boards shift odd rows half a cell
/// right.
/// </summary>
public class CAGrid : MonoBehaviour {

    CAManager manager;
    CAData data;
    Board board;
    Color[] colors;
    Texture2D texture;
    float timer;

    public void SetupGrid(CAManager manager, CAData data) {
        this.manager = manager;
        this.data = data;
        board = data.GetBoard();
        colors = data.Colors.ToArray();
        texture = new Texture2D(Width, Height);
        GetComponent<Renderer>().material.mainTexture = texture;
        Redraw();
    }

    public int Width {
        get { return board.CurrBoardSize0; }
    }

    public int Height {
        get { return board.CurrBoardSize1; }
    }

    /// <summary>
    /// A step every delayTime seconds of game time while running, every frame when fast forwarding.
    /// </summary>
    void Update() {
        if (manager == null || manager.Paused) {
            timer = 0;
            return;
        }
        timer += Time.deltaTime;
        if (manager.IsFastForwarding()) {
            timer = 0;
            Step();
        } else if (timer >= board.delayTime) {
            timer -= board.delayTime;
            Step();
        }
    }

    /// <summary>
    /// One generation: every cell counts its neighbours by state and all cells change together.
    /// </summary>
    public void Step() {
        int[] cells = board.Values;
        int[] next = new int[cells.Length];
        int[] counts = new int[colors.Length];
        for (int y = 0; y < Height; y++) {
            for (int x = 0; x < Width; x++) {
                System.Array.Clear(counts, 0, counts.Length);
                CountNeighbors(x, y, counts);
                next[x + y * Width] = data.GetNextState(cells[x + y * Width], counts);
            }
        }
        System.Array.Copy(next, cells, cells.Length);
        Redraw();
    }

    /// <summary>
    /// Hex rows are offset, odd rows shifted right: the axial coordinates are q = x - y / 2, r = y.
    /// Square boards count 8 (Moore) or the 4 orthogonal (von Neumann) neighbours.
    /// </summary>
    void CountNeighbors(int x, int y, int[] counts) {
        if (board.IsHex) {
            int q = x - y / 2;
            for (int i = 0; i < board.dirArrX.Length; i++) {
                int r = y + board.dirArrZ[i];
                Count(q + board.dirArrX[i] + r / 2, r, counts);
            }
            return;
        }
        for (int dy = -1; dy <= 1; dy++) {
            for (int dx = -1; dx <= 1; dx++) {
                if ((dx != 0 || dy != 0) && (board.neighborhoodSize == 8 || dx == 0 || dy == 0)) {
                    Count(x + dx, y + dy, counts);
                }
            }
        }
    }

    void Count(int x, int y, int[] counts) {
        if (x >= 0 && y >= 0 && x < Width && y < Height) {
            counts[board.Values[x + y * Width]]++;
        }
    }

    public void Redraw() {
        Color[] pixels = new Color[board.Values.Length];
        for (int i = 0; i < pixels.Length; i++) {
            pixels[i] = colors[board.Values[i]];
        }
        texture.SetPixels(pixels);
        texture.Apply();
    }

    /// <summary>
    /// Sets the cell under a world point; points off the board change nothing.
    /// </summary>
    public void SetCell(Vector3 worldPoint, int state) {
        int y = Mathf.FloorToInt(worldPoint.y - transform.position.y);
        float shift = board.IsHex && y % 2 != 0 ? 0.5f : 0;
        int x = Mathf.FloorToInt(worldPoint.x - transform.position.x - shift);
        if (x >= 0 && y >= 0 && x < Width && y < Height) {
            board.Values[x + y * Width] = state;
            Redraw();
        }
    }
}
