/*
 * One rule row in a rule menu, with start and end state buttons. When expanded it shows condition
 * rows, a logic button when there are two or more conditions, and an add-condition button.
 * SetupItem copies names, colours and quantity labels from the parent RuleMenu and builds
 * everything collapsed. Edits go through the parent: adding or removing a condition clears the
 * rows, and dropdown picks go to parentMenu.SelectItem with the rule index, a button code and a
 * condition index. Only one open dropdown per item is tracked, through dropdownOpen, the two
 * indices and scrollView.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RuleItem : MonoBehaviour {
    public GameObject conditionPrefab, newConditionButtonPrefab, logicButtonPrefab, dropdownStateOptionPrefab, dropdownOptionPrefab, bottomScrollViewPrefab, topScrollViewPrefab;
    public Sprite right, down;
    private RuleMenu parentMenu;
    private Transform conditionHolder, startStateContents, endStateContents, dropdownHolder;
    /// <summary>
    /// names is filled in SetupItem. logicPopupText is indexed by RuleSave.logic and
    /// operationPopupText by ConditionSave.operation, so their order decides which label each
    /// stored number shows.
    /// </summary>
    private string[] names, logicPopupText = new string[] {"AND", "OR", "XOR", "NAND", "NOR", "XNOR" };
    private string[] quantityPopupText;
    private string[] operationPopupText = new string[] { "=", "≠", ">", "≥", "<", "≤" };
    private Color[] colors;
    private List<GameObject> contents;
    private Button[] dropdownButtons;
    private bool expanded, dropdownOpen;
    /// <summary>
    /// For the open dropdown, dropdownButtonIndex is the button code (0 start, 1 end, 2 logic, 3
    /// condition state, 4 operation, 5 quantity) and dropdownConditionIndex is the condition row.
    /// </summary>
    private int ruleIndex, dropdownButtonIndex, dropdownConditionIndex;
    private Button expandButton, startStateButton, endStateButton, logicButton;
    private ScrollRect scrollView;
    /// <summary>
    /// Number of rows the item takes up: every child of the condition holder when expanded
    /// (conditions plus the logic and add buttons), otherwise 1.
    /// </summary>
    public int ElementsDisplayed
    {
        get
        {
            if (expanded) return conditionHolder.childCount;
            else return 1;
        }
    }

    public bool Expanded
    {
        get
        {
            return expanded;
        }

        set
        {
            expanded = value;
        }
    }

    private void Awake() {
        expanded = false;
    }

    /// <summary>
    /// Order matters. Transforms are found and the parent's lists copied before the text, colours
    /// and rows that index into them are set. HideContents comes last so the item starts collapsed.
    /// </summary>
    public void SetupItem(RuleSave r, int rI, RuleMenu parentMenu) {
        getTransforms();
        this.parentMenu = parentMenu;
        quantityPopupText = parentMenu.GetQuantPopup();
        names = parentMenu.GetNames();
        colors = parentMenu.GetColors();
        ruleIndex = rI;
        SetRuleButtonText(r);
        SetRuleButtonColor(r);
        SetupListeners();
        DrawExpandItems(r);
        HideContents();
    }

    private void getTransforms() {
        expandButton = transform.GetChild(0).GetChild(1).GetComponent<Button>();        //Expand Button
        startStateButton = transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Button>();    //Start State Button
        endStateButton = transform.GetChild(0).GetChild(4).GetChild(0).GetComponent<Button>();    //End State Button
        conditionHolder = transform.GetChild(1);                                                   //Condition holder

        // ShowContents and HideContents read this CanvasGroup, so one is added if the prefab lacks
        // it.
        if (conditionHolder.GetComponent<CanvasGroup>() == null) {
            conditionHolder.gameObject.AddComponent<CanvasGroup>();
        }
    }

    private void SetRuleButtonText(RuleSave r) {
        startStateButton.GetComponentInChildren<Text>().text = names[r.start];
        endStateButton.GetComponentInChildren<Text>().text = names[r.end];
        // logicButton is still null during SetupItem because this runs before DrawExpandItems;
        // there, SetupLogicButton sets the label itself.
        if (logicButton != null) {
            logicButton.GetComponentInChildren<Text>().text = "Using: " + logicPopupText[r.logic];
        }
    }

    private void SetRuleButtonColor(RuleSave r)
    {
        startStateButton.image.color = colors[r.start];
        startStateButton.GetComponentInChildren<Text>().color = startStateButton.image.color.GetVisibleOverlapColor();
        endStateButton.image.color = colors[r.end];
        endStateButton.GetComponentInChildren<Text>().color = endStateButton.image.color.GetVisibleOverlapColor();
    }

    private void SetupListeners() {
        startStateButton.onClick.AddListener(delegate { OpenDropDown(0, 0, startStateButton.transform); });
        endStateButton.onClick.AddListener(delegate { OpenDropDown(1, 0, endStateButton.transform); });
        expandButton.onClick.AddListener(ToggleExpand);
    }

    /// <summary>
    /// Copies labels and colours from r onto existing rows, so contents must already hold a row for
    /// every condition in r.
    /// </summary>
    public void updateRule(RuleSave r) {
        SetRuleButtonText(r);
        SetRuleButtonColor(r);
        for (int i = 0; i < r.conditions.Count; i++) {
            SetConditionItem(i, r.conditions[i]);
        }
        dropdownOpen = false;
    }

    public void UpdateIndexs(int newI) {
        ruleIndex = newI;
    }

    #region Setup
    /// <summary>
    /// contents ends with the condition rows first, at indices matching the conditions, followed by
    /// the add-condition button. The logic button is not added to contents.
    /// </summary>
    public void DrawExpandItems(RuleSave rule) {
        DrawExpandConditions(rule);
        DrawExpandButtons(rule);
    }

    private void DrawExpandConditions(RuleSave rule) {
        contents = new List<GameObject>();
        for (int i = 0; i < rule.conditions.Count; i++) {
            GameObject go = Instantiate(conditionPrefab, conditionHolder);
            contents.Add(go);
            SetConditionItem(i, rule.conditions[i]);
            SetConditionListeners(i, rule.conditions[i]);
        }
    }

    private void DrawExpandButtons(RuleSave rule) {
        // The logic button is created only when there are at least two conditions.
        if (rule.conditions.Count > 1) {
            SetupLogicButton(rule.logic);
        }
        SetupAddConditionButton();
    }

    private void SetConditionItem(int i, ConditionSave c) {
        // Each condition prefab has child 0 for state, 1 for operation and 2 for quantity, each
        // holding its button as first child. Child 3 is the remove button.
        Transform stateChildTransform = contents[i].transform.GetChild(0).GetChild(0),
                  opChildTransform = contents[i].transform.GetChild(1).GetChild(0),
                  quantChildTransform = contents[i].transform.GetChild(2).GetChild(0);
        Text stateText = stateChildTransform.GetComponentInChildren<Text>();
        stateText.text = names[c.state];
        stateChildTransform.GetComponent<Button>().image.color = colors[c.state];
        stateText.color = colors[c.state].GetVisibleOverlapColor();
        opChildTransform.GetComponentInChildren<Text>().text = operationPopupText[c.operation];
        quantChildTransform.GetComponentInChildren<Text>().text = quantityPopupText[c.quantity];
    }

    private void SetConditionListeners(int i, ConditionSave c) {
        Transform stateButton = contents[i].transform.GetChild(0).GetChild(0),
                  opButton = contents[i].transform.GetChild(1).GetChild(0),
                  quantButton = contents[i].transform.GetChild(2).GetChild(0);
        // i is a parameter, so each lambda keeps its own row index. That index becomes
        // dropdownConditionIndex, or the index passed to RemoveCondition.
        stateButton.GetComponent<Button>().onClick.AddListener(delegate { OpenDropDown(3, i, stateButton); });
        opButton.GetComponent<Button>().onClick.AddListener(delegate { OpenDropDown(4, i, opButton); });
        quantButton.GetComponent<Button>().onClick.AddListener(delegate { OpenDropDown(5, i, quantButton); });
        contents[i].transform.GetChild(3).GetComponent<Button>().onClick.AddListener(delegate { RemoveCondition(i); });
    }

    private void SetupLogicButton(int logicIndex) {
        logicButton = Instantiate(logicButtonPrefab, conditionHolder).GetComponentInChildren<Button>();
        logicButton.GetComponentInChildren<Text>().text = "Using: " + logicPopupText[logicIndex];
        logicButton.onClick.AddListener(delegate { OpenDropDown(2, 0, logicButton.transform); });
    }

    private void SetupAddConditionButton() {
        GameObject go = Instantiate(newConditionButtonPrefab, conditionHolder);
        Button b = go.GetComponentInChildren<Button>();
        b.GetComponentInChildren<Text>().text = "Add Condition";
        b.onClick.AddListener(AddCondition);
        contents.Add(b.gameObject);
    }

    #endregion Setup

    /// <summary>
    /// Closes any open dropdown, destroys every row in the holder, asks the parent to add a
    /// condition to this rule, then expands the item.
    /// </summary>
    public void AddCondition() {
        parentMenu.CloseDropdownIfOpen();
        DestroyConditions();
        parentMenu.AddCondition(ruleIndex);
        ShowContents();
    }

    public void RemoveCondition(int i) {
        parentMenu.CloseDropdownIfOpen();
        DestroyConditions();
        parentMenu.RemoveCondition(ruleIndex, i);
        ShowContents();
    }

    /// <summary>
    /// DestroyImmediate makes childCount drop on each pass. Destroy would leave the child in place
    /// until the end of the frame, and this loop would never finish.
    /// </summary>
    public void DestroyConditions() {
        while (conditionHolder.childCount > 0) {
            Transform child = conditionHolder.GetChild(0);
            DestroyImmediate(child.gameObject);
        }
    }

    public void ToggleExpand() {
        parentMenu.CloseDropdownIfOpen();
        if (expanded) {
            HideContents();
        }
        else {
            ShowContents();
        }
    }

    public void ShowContents() {
        expandButton.GetComponent<Image>().sprite = down;
        conditionHolder.GetComponent<CanvasGroup>().alpha = 1f;
        conditionHolder.GetComponent<CanvasGroup>().blocksRaycasts = true;
        expanded = true;
        // The header and each displayed element take 150 units. For example, two conditions plus
        // the logic and add buttons make 4 children, giving 150 × 5 = 750.
        GetComponent<LayoutElement>().minHeight = 150 * (ElementsDisplayed + 1);
    }

    public void HideContents() {
        expandButton.GetComponent<Image>().sprite = right;
        conditionHolder.GetComponent<CanvasGroup>().alpha = 0f;
        conditionHolder.GetComponent<CanvasGroup>().blocksRaycasts = false;
        expanded = false;
        GetComponent<LayoutElement>().minHeight = 150;
    }

    #region Dropdown
    /// <summary>
    /// Pressing the same button while its dropdown is open closes it. Any other press closes
    /// whatever dropdown the parent has open and opens a new list in child 1 of the button's
    /// parent. Button codes map to list kinds: 2 to logic (1), 3 to states (0), 4 to operations
    /// (2), 5 to quantities (3), and 0 or 1 to states (0).
    /// </summary>
    public void OpenDropDown(int buttonIndex, int conditionIndex, Transform button) {
        if (dropdownOpen && dropdownButtonIndex == buttonIndex && dropdownConditionIndex == conditionIndex) {
            parentMenu.DropdownActive = false;
            CloseDropdown();
        }
        else {
            parentMenu.CloseDropdownIfOpen();
            dropdownButtonIndex = buttonIndex;
            dropdownConditionIndex = conditionIndex;
            dropdownHolder = button.parent.GetChild(1);
            if (buttonIndex == 2) {
                SpawnDropdownItems(dropdownHolder, 1);
            }
            else if (buttonIndex == 3) {
                SpawnDropdownItems(dropdownHolder, 0);
            }
            else if (buttonIndex == 4) {
                SpawnDropdownItems(dropdownHolder, 2);
            }
            else if (buttonIndex == 5) {
                SpawnDropdownItems(dropdownHolder, 3);
            }
            else {
                SpawnDropdownItems(dropdownHolder, 0);
            }
            dropdownOpen = true;
            parentMenu.SetActive(ruleIndex, buttonIndex, conditionIndex);
        }
    }

    private void SpawnDropdownItems(Transform dropdownHolder, int dropdownIndex) {
        if (scrollView != null) {
            Destroy(scrollView.gameObject);
        }
        bool drawFromBottom = false;
        // An anchor in the lowest third of the screen switches to the top scroll view prefab with
        // items added in reverse. For example, on a 900-pixel-high screen a holder at y 250 is
        // below 300, so it draws from the bottom.
        if (dropdownHolder.position.y < Screen.height/3) {
            drawFromBottom = true;
        }
        scrollView = GetScrollView(drawFromBottom);
        Transform content = scrollView.transform.GetChild(0).GetChild(0);
        if (drawFromBottom) {
            DrawReversed(content, dropdownIndex);
        }
        else {
            DrawInOrder(content, dropdownIndex);
        }
        dropdownOpen = true;
    }

    private void DrawInOrder(Transform content, int dropdownIndex) {
        dropdownButtons = new Button[GetDropdownLength(dropdownIndex)];
        for (int i = 0; i < dropdownButtons.Length; i++) {
            dropdownButtons[i] = Instantiate(GetDropdownPrefab(dropdownIndex), content).GetComponent<Button>();
            SetupDropdownItem(i, dropdownIndex);
            // A for-loop variable is shared across iterations, so a per-pass copy is needed for
            // each lambda to keep its own index.
            int index = i;
            dropdownButtons[i].onClick.AddListener(delegate { SelectItem(index); });
        }
    }

    private void DrawReversed(Transform content, int dropdownIndex) {
        dropdownButtons = new Button[GetDropdownLength(dropdownIndex)];
        // Items are created last to first, which reverses their sibling order. Each button is
        // still stored at, and reports, its own index.
        for (int i = dropdownButtons.Length - 1; i >= 0; i--) {
            dropdownButtons[i] = Instantiate(GetDropdownPrefab(dropdownIndex), content).GetComponent<Button>();
            SetupDropdownItem(i, dropdownIndex);
            int index = i;
            dropdownButtons[i].onClick.AddListener(delegate { SelectItem(index); });
        }
    }

    /// <summary>
    /// Codes 1, 2 and 3 size the list by the logic, operation and quantity labels; any other code
    /// lists every state name.
    /// </summary>
    private int GetDropdownLength(int dropdownIndex) {
        if (dropdownIndex == 1) {
            return logicPopupText.Length;
        } else if (dropdownIndex == 2) {
            return operationPopupText.Length;
        } else if (dropdownIndex == 3) {
            return quantityPopupText.Length;
        } else {
            return names.Length;
        }
    }

    private GameObject GetDropdownPrefab(int dropdownIndex) {
        if (dropdownIndex == 1 || dropdownIndex == 2 || dropdownIndex == 3) {
            return dropdownOptionPrefab; 
        } else {
            return dropdownStateOptionPrefab;
        }
    }

    /// <summary>
    /// State items set a name on child 0 and a colour swatch on child 1. Label items set only the
    /// text on child 0.
    /// </summary>
    private void SetupDropdownItem(int i, int dropdownIndex) {
        if (dropdownIndex == 0) {
            dropdownButtons[i].transform.GetChild(0).GetComponent<Text>().text = names[i];
            dropdownButtons[i].transform.GetChild(1).GetComponent<Image>().color = colors[i];
        } else if (dropdownIndex == 1) {
            dropdownButtons[i].transform.GetChild(0).GetComponent<Text>().text = logicPopupText[i];
        } else if (dropdownIndex == 2) {
            dropdownButtons[i].transform.GetChild(0).GetComponent<Text>().text = operationPopupText[i];
        } else if (dropdownIndex == 3) {
            dropdownButtons[i].transform.GetChild(0).GetComponent<Text>().text = quantityPopupText[i];
        }
    }

    private ScrollRect GetScrollView(bool drawingFromBottom) {
        if (drawingFromBottom) {
            return Instantiate(topScrollViewPrefab, dropdownHolder).GetComponent<ScrollRect>();
        } else {
            return Instantiate(bottomScrollViewPrefab, dropdownHolder).GetComponent<ScrollRect>();
        }
    }

    /// <summary>
    /// Passes the list index and the stored codes to the parent, then closes this dropdown and
    /// clears the parent's active flag.
    /// </summary>
    public void SelectItem(int selection) {
        parentMenu.SelectItem(selection, ruleIndex, dropdownButtonIndex, dropdownConditionIndex);
        CloseDropdown();
        parentMenu.DropdownActive = false;
    }

    /// <summary>
    /// scrollView is destroyed without a null check, so this must only be called while a dropdown
    /// exists.
    /// </summary>
    public void CloseDropdown() {
        Destroy(scrollView.gameObject);
        dropdownOpen = false;
    }
    #endregion Dropdown
}
