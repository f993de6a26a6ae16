/*
 * Builds the runtime form of a saved automaton: state names and colours in parallel lists, rules,
 * a Board, and the main camera's properties. GetSaveableData reverses this into a fresh CASave,
 * reading the live board and camera at that moment. GetNextState decides each cell's next state
 * from the rules in list order. The constructor requires Camera.main to carry a CameraScript.
 */
using System.Collections.Generic;
using UnityEngine;

public class CAData {

    string saveName;

    List<string> names;
    List<Color> colors;
    List<Rule> rules;
    Board board;
    CameraScript camScript;

    int currColorCounter;

    public CAData(CASave saveData) {
        currColorCounter = saveData.currColorCounter;

        saveName = saveData.saveName;

        // State index i in names and colours is the state number that rules and board cells use.
        LoadStates(saveData.states);
        LoadRules(saveData.rules);

        board = new Board(saveData);

        camScript = Camera.main.GetComponent<CameraScript>();
        camScript.CamProperties = saveData.cameraProperties;
    }

    public string SaveName {
        get { return saveName; }
        set { saveName = value; }
    }

    public bool IsHex {
        get { return board.IsHex; }
    }

    public List<Color> Colors {
        get { return colors; }
    }

    public List<string> Names {
        get { return names; }
    }

    public int BoardSize0 {
        get { return board.CurrBoardSize0; }
    }

    public int BoardSize1 {
        get { return board.CurrBoardSize1; }
    }

    public int NeighborHoodSize {
        get { return board.neighborhoodSize; }
    }

    void LoadStates(List<StateSave> savedStates) {
        names = new List<string>();
        colors = new List<Color>();
        
        for (int i = 0; i < savedStates.Count; i++) {
            names.Add(savedStates[i].name);
            // The three-argument Color constructor sets alpha to 1, and alpha is not saved.
            colors.Add(new Color(savedStates[i].r, savedStates[i].g, savedStates[i].b));
        }
    }

    void LoadRules(List<RuleSave> savedRules) {
        rules = new List<Rule>();
        for (int i = 0; i < savedRules.Count; i++)
            rules.Add(new Rule(savedRules[i]));
    }

    /// <summary>
    /// nCount holds neighbour counts indexed by state. The first matching rule wins, so rule order
    /// sets priority. For example, Game of Life's rule 0→1 fires when nCount[1] is 3, and a cell
    /// with no matching rule keeps currState.
    /// </summary>
    public int GetNextState(int currState, int[] nCount) {
        for (int i = 0; i < rules.Count; i++)
        {
            if (rules[i].StartState == currState && rules[i].ConditionsMet(nCount))
                return rules[i].EndState;
        }

        return currState;
    }

    public CASave GetSaveableData() {
        return new CASave() {
            saveName = saveName,
            currColorCounter = currColorCounter,
            states = GetSaveableStates(),
            rules = GetSaveableRules(),
            boardProperties = board.GetSaveableBoard(),
            cameraProperties = camScript.CamProperties
        };
    }

    public List<StateSave> GetSaveableStates() {
        List<StateSave> _states = new List<StateSave>();
        for (int i = 0; i < names.Count; i++)
        {
            Color c = colors[i];
            StateSave state = new StateSave() {
                name = names[i],
                r = c.r,
                g = c.g,
                b = c.b
            };

            _states.Add(state);
        }
        return _states;
    }

    public List<RuleSave> GetSaveableRules() {
        List<RuleSave> _rules = new List<RuleSave>();
        for (int i = 0; i < rules.Count; i++)
            _rules.Add(rules[i].GetSaveableRule());
        return _rules;
    }

    public void PrintRuleSet() {
        for (int i = 0; i < rules.Count; i++)
            rules[i].PrintRule();
    }

    public Board GetBoard() {
        return board;
    }
}
