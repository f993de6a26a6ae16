/*
 * Shows one RuleItem per rule of a CASave and edits the save's rule list as rows are added,
 * removed or changed. Each row's remove button is bound to that row's index, so removing a rule
 * rebinds every later row to its shifted index and passes it the new index. Value edits go through
 * a dropdown. SetActive records which row has one open and spawns a background button whose click
 * closes it. SelectItem writes the chosen value by button index (0–2 for rule fields, 3–5 for
 * condition fields), refreshes the row and closes the dropdown. State names and quantity choices
 * are computed once in PopulateMenu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RuleMenu : MonoBehaviour
{
    public GameObject ruleItemPrefab;
    public Button addRuleButton;
    public Button backgroundListenerPrefab;

    /// <summary>
    /// Parallel to data.rules: items[i] displays data.rules[i].
    /// </summary>
    private List<RuleItem> items;

    private CASave data;
    private string[] names;
    private string[] quantPopupValues;
    /// <summary>
    /// Meaningful only while dropdownActive is true.
    /// </summary>
    private int activeRuleIndex;

    private bool dropdownActive = false;
    private Button backgroundListener;

    public bool DropdownActive { get => dropdownActive; set => dropdownActive = value; }
    public string[] StatePopup { get => names; }
    public string[] QuantPopup { get => quantPopupValues; }

    public void PopulateMenu(CASave data)
    {
        DropdownActive = false;
        this.data = data;
        names = GetNames();
        quantPopupValues = GetQuantPopup();
        items = new List<RuleItem>();

        for (int i = 0; i < data.rules.Count; i++)
        {
            SpawnNewItem(i);
        }
        addRuleButton.onClick.AddListener(AddNewItem);
    }

    private void SpawnNewItem(int i)
    {
        RuleItem item = Instantiate(ruleItemPrefab, transform).GetComponent<RuleItem>();
        item.SetupItem(data.rules[i], i, this);

        // The lambda captures this call's i, so the binding goes stale once an earlier row is
        // removed; UpdateListener rebinds it then.
        item.transform.GetChild(0).GetChild(5).GetComponent<Button>().onClick.AddListener(() => { RemoveRule(i); });
        items.Add(item);
    }

    public void AddNewItem()
    {
        // The rule is appended first so that SpawnNewItem can read it. items.Count is then that
        // rule's index; with 3 rows, the new rule is index 3.
        AddRule();
        SpawnNewItem(items.Count);
    }

    /***  editing data ***/

    void AddRule()
    {
        var rule = new RuleSave();
        rule.start = 0;
        rule.end = 0;
        rule.conditions = new List<ConditionSave>();
        data.rules.Add(rule);
    }

    public void RemoveRule(int rI)
    {
        // Closed first because activeRuleIndex may point at the row being removed or at one about
        // to shift.
        CloseDropdownIfOpen();
        data.rules.RemoveAt(rI);

        Destroy(items[rI].gameObject);
        items.RemoveAt(rI);

        // Example: removing rule 1 of 4 moves the old rows 2 and 3 to indices 1 and 2, and both
        // are rebound.
        for (int i = rI; i < data.rules.Count; i++)
        {
            UpdateListener(i);
        }
    }

    //rebinds the remove button to the item's new index
    void UpdateListener(int i)
    {
        // The old listener is cleared first; otherwise one click would also fire the binding to
        // the stale index.
        items[i].transform.GetChild(0).GetChild(5).GetComponent<Button>().onClick.RemoveAllListeners();
        items[i].transform.GetChild(0).GetChild(5).GetComponent<Button>().onClick.AddListener(() => { RemoveRule(i); });
        items[i].UpdateIndexs(i);
    }

    public void RemoveCondition(int ruleIndex, int conditionIndex)
    {
        data.rules[ruleIndex].conditions.RemoveAt(conditionIndex);
        // Redraws the row's expanded area so its condition rows match the shortened list.
        items[ruleIndex].DrawExpandItems(data.rules[ruleIndex]);
    }

    public void AddCondition(int ruleIndex)
    {
        ConditionSave condition = new ConditionSave();
        condition.state = 0;
        condition.operation = 0;
        condition.quantity = 0;
        data.rules[ruleIndex].conditions.Add(condition);
        // Redraws the expanded area so the new condition, with all fields at 0, appears.
        items[ruleIndex].DrawExpandItems(data.rules[ruleIndex]);
    }

    public void SetActive(int ruleIndex, int buttonIndex, int conditionIndex)
    {
        if (dropdownActive == true)
        {
            // Only one dropdown stays open; opening another closes the previous row's dropdown.
            items[activeRuleIndex].CloseDropdown();
        }
        activeRuleIndex = ruleIndex;
        dropdownActive = true;

        CreateBackgroundListener();
    }

    public void SelectItem(int selection, int ruleIndex, int buttonIndex, int conditionIndex)
    {
        UpdateValue(selection, ruleIndex, buttonIndex, conditionIndex);
        items[ruleIndex].updateRule(data.rules[ruleIndex]);
        CloseDropdownIfOpen();
    }

    void UpdateValue(int newValue, int ruleIndex, int buttonIndex, int conditionIndex)
    {
        if (IsConditionButton(buttonIndex))
        {
            UpdateConditionValue(newValue, ruleIndex, buttonIndex, conditionIndex);
        }
        else
        {
            UpdateRuleValue(newValue, ruleIndex, buttonIndex);
        }
    }

    void UpdateRuleValue(int newValue, int ruleIndex, int buttonIndex)
    {
        // Read, change and write back at the index, so the edit is stored whether RuleSave is a
        // value type or a reference type.
        RuleSave rule = data.rules[ruleIndex];

        if (buttonIndex == 0)
        {
            rule.start = newValue;
        }
        else if (buttonIndex == 1)
        {
            rule.end = newValue;
        }
        else if (buttonIndex == 2)
        {
            rule.logic = newValue;
        }

        data.rules[ruleIndex] = rule;
    }

    void UpdateConditionValue(int newValue, int ruleIndex, int buttonIndex, int conditionIndex)
    {
        // Same read, change and write-back pattern as UpdateRuleValue, applied to one condition.
        ConditionSave condition = data.rules[ruleIndex].conditions[conditionIndex];

        if (buttonIndex == 3)
        {
            condition.state = newValue;
        }
        else if (buttonIndex == 4)
        {
            condition.operation = newValue;
        }
        else if (buttonIndex == 5)
        {
            condition.quantity = newValue;
        }

        data.rules[ruleIndex].conditions[conditionIndex] = condition;
    }

    public void CloseDropdownIfOpen()
    {
        if (dropdownActive == true)
        {
            // Safe to call when nothing is open; it still clears the flag and removes any
            // background listener.
            items[activeRuleIndex].CloseDropdown();
        }
        dropdownActive = false;
        DestroyBackgroundListener();
    }

    public string[] GetStatePopup()
    {
        return names;
    }

    public string[] GetQuantPopup()
    {
        // Quantity choices run up to the grid's maximum neighbor count: 7 options (0–6) on hex
        // boards, 9 (0–8) otherwise.
        if (data.boardProperties.isHex)
        {
            return new string[] { "0", "1", "2", "3", "4", "5", "6" };
        }
        return new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8" };
    }

    public Color[] GetColors()
    {
        Color[] colorSet = new Color[data.states.Count];
        for (int i = 0; i < colorSet.Length; i++)
        {
            // The three-argument Color constructor sets alpha to 1.
            colorSet[i] = new Color(data.states[i].r, data.states[i].g, data.states[i].b);
        }
        return colorSet;
    }

    public string[] GetNames()
    {
        string[] nameSet = new string[data.states.Count];
        for (int i = 0; i < nameSet.Length; i++)
        {
            nameSet[i] = data.states[i].name;
        }
        return nameSet;
    }

    bool IsConditionButton(int buttonIndex)
    {
        // Button indices 3, 4 and 5 address condition fields; 0–2 address the rule itself.
        if (buttonIndex >= 3 && buttonIndex < 6)
        {
            return true;
        }
        return false;
    }

    void CreateBackgroundListener()
    {
        // Placed under the ancestor four levels up, outside this menu's own layout; its click
        // closes the open dropdown.
        backgroundListener = Instantiate(backgroundListenerPrefab, transform.parent.parent.parent.parent);
        backgroundListener.onClick.AddListener(CloseDropdownIfOpen);
    }

    public void DestroyBackgroundListener()
    {
        if (backgroundListener != null)
        {
            Destroy(backgroundListener.gameObject);
        }
    }
}
