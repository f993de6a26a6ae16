using UnityEngine;

/// <summary>
/// Owns the open automaton: its data, the board view, the tab menu and the run state. While the
/// board tab is closed the board is not drawn and the edits live in the tab menu's EditData.
/// </summary>
public class CAManager {

    CAData data;
    CAGrid grid;
    TabMenu tabMenu;
    bool drawn;
    bool paused = true;
    bool fastForwarding;
    int brushIndex;
    int[] revertBoard;

    /// <summary>
    /// Opens paused on the board tab.
    /// </summary>
    public void SetupCA(CASave save) {
        paused = true;
        fastForwarding = false;
        DrawBoard(new CAData(save));
        tabMenu = Object.Instantiate(DataManager.data.TabMenuPrefab).GetComponentInChildren<TabMenu>();
        tabMenu.SetupTabPanel(this);
    }

    public void DrawBoard(CAData data) {
        this.data = data;
        revertBoard = null;
        fastForwarding = false;
        GameObject prefab = data.IsHex ? DataManager.data.HexCAPrefab : DataManager.data.SquareCAPrefab;
        grid = Object.Instantiate(prefab).GetComponent<CAGrid>();
        grid.SetupGrid(this, data);
        drawn = true;
    }

    public void DestroyBoard() {
        if (drawn) {
            Object.Destroy(grid.gameObject);
            drawn = false;
        }
    }

    public bool Drawn {
        get { return drawn; }
    }

    public CAGrid Grid {
        get { return grid; }
    }

    public TabMenu Menu {
        get { return tabMenu; }
    }

    public void DestroyCA() {
        DestroyBoard();
        paused = true;
        fastForwarding = false;
        tabMenu = null;
        data = null;
    }

    /// <summary>
    /// Starting a run remembers the board, so Revert can put it back.
    /// </summary>
    public bool Paused {
        get { return paused; }
        set {
            if (paused && !value && drawn) {
                revertBoard = (int[])data.GetBoard().Values.Clone();
            }
            paused = value;
            if (tabMenu != null) {
                tabMenu.UpdatePlaySprite();
            }
        }
    }

    public void ToggleFastForward() {
        fastForwarding = !fastForwarding;
    }

    public bool IsFastForwarding() {
        return fastForwarding;
    }

    public void Revert() {
        if (revertBoard != null) {
            System.Array.Copy(revertBoard, data.GetBoard().Values, revertBoard.Length);
            grid.Redraw();
        }
        fastForwarding = false;
        Paused = true;
    }

    public void Fill(float[] percents) {
        data.GetBoard().FillBoard(percents);
        grid.Redraw();
    }

    public int BrushIndex {
        get { return brushIndex; }
        set {
            brushIndex = value;
            if (tabMenu != null) {
                tabMenu.SetDrawButtonColor(Colors[value]);
            }
        }
    }

    /// <summary>
    /// Follows the removal of a state: the brush falls back to state 0 or moves down with its state.
    /// </summary>
    public void EnsureBrushIndexValid(int removedIndex) {
        if (brushIndex == removedIndex) {
            brushIndex = 0;
        } else if (brushIndex > removedIndex) {
            brushIndex--;
        }
    }

    public Color[] Colors {
        get { return data.Colors.ToArray(); }
    }

    public string[] Names {
        get { return data.Names.ToArray(); }
    }

    public void Save() {
        DataManager.data.SaveCA(GetSaveableData());
    }

    public void SaveAs(string name) {
        if (drawn) {
            data.SaveName = name;
        } else {
            tabMenu.EditData.saveName = name;
        }
        Save();
    }

    public string GetCurrentSaveName() {
        return drawn ? data.SaveName : tabMenu.EditData.saveName;
    }

    /// <summary>
    /// Always a fresh copy, so later edits do not change what was saved.
    /// </summary>
    public CASave GetSaveableData() {
        return drawn ? data.GetSaveableData() : new CAData(tabMenu.EditData).GetSaveableData();
    }
}
