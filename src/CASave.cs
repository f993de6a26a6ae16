using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Binary-serialized; renaming or removing fields breaks reading existing save files.
/// </summary>
[Serializable]
public class CASave {
	public string saveName;

	public BoardProperties boardProperties;

	public List<StateSave> states;
	public List<RuleSave> rules;
	public int currColorCounter;

	public CameraProperties cameraProperties;

	public CASave() { }

	/// <summary>
	/// Constructs a save data of a new CA
	/// </summary>
	/// <param name="name"> name of the CA </param>
	/// <param name="chunkCount0"> chunk count for the x-axis of the CA </param>
	/// <param name="chunkCount1"> chunk count for the y-axis of the CA </param>
	/// <param name="isHex"> squares if false, hexes if true </param>
	public CASave(string name, int chunkCount0, int chunkCount1, bool isHex) {
		saveName = name;
		// Seeded from the current milliseconds, giving a value from 0 to 999000 in steps of 1000.
		currColorCounter = System.DateTime.Now.Millisecond * 1000;
		rules = new List<RuleSave>();
		states = new List<StateSave>();
        // all CA's need a state to represent an unused cell / tile
        AddEmptyState();

        boardProperties = new BoardProperties();
        // Reads the preference when created, so later changes to LargeBoards do not resize
        // existing saves.
        bool largeBoards = PlayerPrefs.GetInt("LargeBoards") == 1;

        boardProperties.isLargeBoard = largeBoards;

        int x = chunkCount0 * Metric.ChunkSizeW(largeBoards);
        int y = chunkCount1 * Metric.ChunkSizeH(largeBoards);

        boardProperties.startBoard = new int[x, y];
        boardProperties.newWidthChunks = chunkCount0;
        boardProperties.newHeightChunks = chunkCount1;

        boardProperties.isHex = isHex;
        boardProperties.delayTime = 0.5f;
        // Hex cells have six neighbours, square cells eight including diagonals.
        boardProperties.neighborHoodSize = isHex ? 6 : 8;
        cameraProperties = new CameraProperties() { zoomPercent = 0, wPosPercent = 0.5f, hPosPercent = 0.5f };
    }

    void AddEmptyState() {
        StateSave emptyState = new StateSave();
        emptyState.name = "Empty";
        emptyState.r = 0.5f;
        emptyState.g = 0.5f;
        emptyState.b = 0.5f;
        emptyState.maxAge = -1;
        states.Add(emptyState);
    }
}
