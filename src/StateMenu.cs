/*
 * Keeps one StateItem row per state of a CASave, adds states with generated names and colors, and
 * removes states while keeping every stored state index consistent. A removal shifts later indices
 * down by one and maps references to the removed state to state 0 in the rules and their
 * conditions, in the start board, and through CAManager in the brush. Rows and data.states stay
 * parallel, and each row's remove button is bound to its current index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StateMenu : MonoBehaviour
{
    public GameObject expandableStatePrefab;

    public Button addButton;
    /// <summary>
    /// Parallel to data.states: items[i] edits data.states[i].
    /// </summary>
    private List<StateItem> items;
    private CASave data;
    private CAManager manager;

    /// <summary>
    /// Fractional part of the golden ratio; used as the hue step.
    /// </summary>
    static float goldenRatio = 0.618034f;

    public void PopulateMenu(CASave data, CAManager manager)
    {
        this.manager = manager;
        this.data = data;
        items = new List<StateItem>();

        for (int i = 0; i < data.states.Count; i++)
        {
            items.Add(SpawnNewItem());
        }
        addButton.onClick.AddListener(NewItem);
    }

    public void NewItem()
    {
        data.states.Add(NewState());
        items.Add(SpawnNewItem());
    }

    StateSave NewState()
    {
        StateSave state = new StateSave();
        // The count before adding is the new state's index; with 3 states the name is "State3".
        state.name = "State" + data.states.Count;
        var nextColor = GetNextColor();
        state.r = nextColor.r;
        state.g = nextColor.g;
        state.b = nextColor.b;
        return state;
    }

    //hue stepped by the golden ratio for well spread colors
    Color GetNextColor()
    {
        // The counter advances on each call and lives in the save. Example: counters 0, 1 and 2
        // give hues 0, 0.618 and 0.236, each at saturation 0.5 and value 1.
        var hue = (data.currColorCounter++ * goldenRatio) % 1;
        return Color.HSVToRGB(hue, .5f, 1.0f);
    }


    StateItem SpawnNewItem()
    {
        StateItem item = Instantiate(expandableStatePrefab, transform, false).GetComponent<StateItem>();
        // Relies on the caller appending the returned item afterwards, so items.Count is the new
        // row's index; with 2 rows, it shows states[2].
        item.SetupItem(data.states[items.Count], items.Count);
        // Copied to a local so the remove button stays bound to this index even after more items
        // are added.
        var index = items.Count;
        item.transform.GetChild(0).GetChild(2).GetComponent<Button>().onClick.AddListener(() => { RemoveState(index); });
        return item;
    }

    //opposite of UI Element creation
    public void RemoveState(int sI)
    {
        // At least one state is always kept, so state 0 is always there as the target for remapped
        // references.
        if (data.states.Count > 1)
        {
            data.states.RemoveAt(sI);

            Destroy(items[sI].gameObject);
            items.RemoveAt(sI);

            HandleColorRemoval(sI);
        }
    }

    //data and rule-related fix ups
    public void HandleColorRemoval(int removedColorIndex)
    {
        manager.EnsureBrushIndexValid(removedColorIndex);
        UpdateIndexs(removedColorIndex);
        UpdateRules(removedColorIndex);
        UpdateStartBoard(removedColorIndex);
    }

    void UpdateRules(int removedColorIndex)
    {
        for (int i = 0; i < data.rules.Count; i++)
        {
            var rule = data.rules[i];
            // Example: removing state 2 of five maps 2 to 0, 3 to 2 and 4 to 3, and leaves 0 and 1
            // unchanged.
            if (rule.start == removedColorIndex)
            {
                rule.start = 0;
            }
            else if (rule.start > removedColorIndex)
            {
                rule.start--;
            }

            if (rule.end == removedColorIndex)
            {
                rule.end = 0;
            }
            else if (rule.end > removedColorIndex)
            {
                rule.end--;
            }


            for (int j = 0; j < rule.conditions.Count; j++)
            {
                var c = rule.conditions[j];

                if (c.state == removedColorIndex)
                {
                    c.state = 0;
                }
                else if (c.state > removedColorIndex)
                {
                    c.state--;
                }
                // Condition and rule copies are written back so the remap is stored whatever their
                // type.
                rule.conditions[j] = c;
            }
            data.rules[i] = rule;
        }
    }

    void UpdateIndexs(int removedColorIndex)
    {
        for (int i = removedColorIndex; i < items.Count; i++)
        {
            items[i].UpdateIndex(i);
            // A separate copy per iteration is needed: a C# for loop has one shared variable, so a
            // lambda capturing i would see its final value.
            var newIndex = i;
            items[i].transform.GetChild(0).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
            items[i].transform.GetChild(0).GetChild(2).GetComponent<Button>().onClick.AddListener(() => { RemoveState(newIndex); });
        }
    }

    void UpdateStartBoard(int removedColorIndex)
    {
        // Cells are remapped in place with the same rule as UpdateRules: the removed state becomes
        // 0 and higher states drop by one.
        int[,] startBoard = data.boardProperties.startBoard;
        int id;
        for (int j = 0; j < startBoard.GetLength(1); j++)
        {
            for (int i = 0; i < startBoard.GetLength(0); i++)
            {
                id = startBoard[i, j];
                if (id > removedColorIndex)
                {
                    startBoard[i, j]--;
                }
                else if (id == removedColorIndex)
                {
                    startBoard[i, j] = 0;
                }
            }
        }
        data.boardProperties.startBoard = startBoard;
    }

    public void UpdateStateValues(StateSave s, int sI)
    {
        // Replaces the whole entry at sI with the row's current value.
        data.states[sI] = s;
    }
}
