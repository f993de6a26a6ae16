/*
 * Serializable value structs that carry a board's setup, its states, its rules with their
 * conditions, and camera placement, so these values can be stored and restored as plain fields.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct BoardProperties {
  public int[,] startBoard;
  public int newWidthChunks;
  public int newHeightChunks;

  public bool isHex;
  public bool isLargeBoard;

  public float delayTime;
  public int neighborHoodSize;
}

[System.Serializable]
public struct ConditionSave {
  public int state;
  public int operation;
  public int quantity;
}

[System.Serializable]
public struct StateSave {
  public string name;
  /// <summary>
  /// Colour is kept as three separate floats rather than a Unity Color.
  /// </summary>
  public float r, g, b;
  public int maxAge;
}

[System.Serializable]
public struct RuleSave {
  public int start;
  public int end;
  public int logic;
  public List<ConditionSave> conditions;
}

[System.Serializable]
public struct CameraProperties {
  public float zoomPercent;
  public float wPosPercent;
  public float hPosPercent;
}
