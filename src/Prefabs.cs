/*
 * Builds every prefab the game instantiates: the main menu canvas, the hex and square board
 * objects, and the tab menu with its sub-menus and popups. Build makes an instance and runs
 * BuildAll, which first creates the inactive holder and then builds shared templates (button,
 * text, replace prompt, name property) before the menus that store them. The small helpers at the
 * end (Node, Label, SpriteButton, MakeButton, MakeSlider, Choice, Popup, DropdownSlot) give each
 * element a fixed child order. The builders rely on that order, and the menu scripts look children
 * up through it. Each builder returns the node whose copy is wanted, and the caller assigns it to
 * the matching prefab field.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's prefabs, built in code in their plainest working form: each is a tree under one
/// inactive root, so it never runs itself, with the children the scripts look up, the labels a
/// user reads, blank named sprites and every prefab field wired as the Inspector would.
/// </summary>
public class Prefabs {

    /// <summary>
    /// The roots handed out. MainMenu is the "Canvas" node holding the MainMenu component. HexCA
    /// and SquareCA are board objects, and TabMenu is the "TabCanvas" node, not the TabMenu
    /// component's own node.
    /// </summary>
    public GameObject MainMenu, HexCA, SquareCA, TabMenu;

    /// <summary>
    /// The parent of every node built here. BuildAll sets it first, so every helper that builds
    /// under root must run after that.
    /// </summary>
    Transform root;
    /// <summary>
    /// Templates built once in BuildAll and handed to several menus. Each must exist before the
    /// builders that read it: text and button before BuildReplacePrompt, and namePropertyPrefab
    /// before BuildProperties and BuildSavePopup.
    /// </summary>
    GameObject button, text, namePropertyPrefab, replacePrompt;
    /// <summary>
    /// Both colours go to CAProperties and to SettingsMenu, so the two menus mark choices with the
    /// same pair.
    /// </summary>
    Color selectedColor = new Color(0.1f, 0.1f, 0.1f);
    Color unselectedColor = new Color(0.6f, 0.6f, 0.6f);

    /// <summary>
    /// The prefab fields stay null until BuildAll has run, so callers should use this rather than
    /// the bare constructor.
    /// </summary>
    public static Prefabs Build() {
        Prefabs prefabs = new Prefabs();
        prefabs.BuildAll();
        return prefabs;
    }

    void BuildAll() {
        // The holder is made inactive before any child is added. Nothing below it is active in the
        // hierarchy, so the components added here get no Awake or Update until a copy is
        // instantiated.
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        root = holder.transform;

        // Plain templates with empty labels. They are built first because BuildReplacePrompt and
        // the save popup keep them as fields.
        button = MakeButton("Button", root, "").gameObject;
        text = Label("Text", root, "").gameObject;
        replacePrompt = BuildReplacePrompt();
        namePropertyPrefab = BuildNameProperty();
        // MainMenu must exist before BuildLoadMenu and BuildInstructions, which store it as their
        // mainMenuPrefab. Properties and settings are built once: the main menu and the tab menu
        // get the same objects.
        MainMenu = Node("Canvas", root);
        MainMenu.AddComponent<Canvas>();
        MainMenu mainMenu = Node("MainMenu", MainMenu.transform).AddComponent<MainMenu>();
        GameObject properties = BuildProperties();
        GameObject settings = BuildSettings();

        mainMenu.replacePromptPrefab = replacePrompt.GetComponent<ReplacePrompt>();
        mainMenu.propertiesPrefab = properties.GetComponent<CAProperties>();
        mainMenu.loadMenuPrefab = BuildLoadMenu();
        mainMenu.instructionsPrefab = BuildInstructions();
        mainMenu.settingsPrefab = settings;
        mainMenu.buttonPrefab = button;

        // The two board prefabs differ only in name. CAManager picks one by the data's IsHex, and
        // CAGrid reads board.IsHex itself for neighbours and hit tests.
        HexCA = BuildCA("HexCA");
        SquareCA = BuildCA("SquareCA");
        TabMenu = BuildTabMenu(properties, settings);
    }

    GameObject BuildCA(string name) {
        GameObject ca = Node(name, root);
        ca.AddComponent<CAGrid>();
        // CAGrid.SetupGrid puts its texture on this Renderer's material.
        ca.AddComponent<Renderer>();
        return ca;
    }

    GameObject BuildReplacePrompt() {
        ReplacePrompt prompt = Node("ReplacePrompt", root).AddComponent<ReplacePrompt>();
        prompt.textPrefab = text;
        prompt.buttonPrefab = button;
        // A blank named sprite, as with every sprite here; the name is the only thing telling
        // sprites apart.
        prompt.redButtonSprite = Blank("RedButton");
        return prompt.gameObject;
    }

    GameObject BuildNameProperty() {
        GameObject property = Node("NameProperty", root);
        Label("Label", property.transform, "Name");
        Node("NameField", property.transform).AddComponent<InputField>();
        return property;
    }

    /// <summary>
    /// Only the Properties node carries CAProperties. The property rows are separate nodes under
    /// the holder, reached through the component's prefab fields.
    /// </summary>
    GameObject BuildProperties() {
        CAProperties properties = Node("Properties", root).AddComponent<CAProperties>();
        Node("Placeholder", properties.transform);
        properties.selectedColor = selectedColor;
        properties.unselectedColor = unselectedColor;
        properties.namePropertyPrefab = namePropertyPrefab;

        GameObject board = Node("BoardProperty", root);
        Label("Label", board.transform, "Width");
        // Width and Height each get a holder with the slider first and its Count label after it.
        SliderWithCount("Width", board.transform);
        Label("Label", board.transform, "Height");
        SliderWithCount("Height", board.transform);
        properties.boardPropertyPrefab = board;

        GameObject grid = Node("GridProperty", root);
        Label("Label", grid.transform, "Grid");
        // The grid choices are the only ones built with a Mark image. The neighbourhood choices
        // and the settings choices have none.
        Choice("Square", grid.transform, "Square", true);
        Choice("Hex", grid.transform, "Hexagonal", true);
        properties.gridPropertyPrefab = grid;

        GameObject delay = Node("DelayProperty", root);
        Label("Label", delay.transform, "Delay");
        SliderWithCount("Delay", delay.transform);
        properties.delayPropertyPrefab = delay;

        GameObject neighborhood = Node("NeighbourhoodProperty", root);
        Label("Label", neighborhood.transform, "Neighbourhood");
        // The Choices node keeps its help label at child 0 and the two choices after it, the same
        // layout SettingRow builds.
        Transform choices = Node("Choices", neighborhood.transform).transform;
        Label("Label", choices, "Cells counted around each cell");
        Choice("Moore", choices, "Moore", false);
        Choice("VonNeumann", choices, "Von Neumann", false);
        properties.neighborhoodSizePrefab = neighborhood;
        return properties.gameObject;
    }

    GameObject BuildLoadMenu() {
        LoadMenu loadMenu = Node("LoadMenu", root).AddComponent<LoadMenu>();
        // The cancel button lives inside the LoadMenu node, and the load option template sits
        // under the holder.
        loadMenu.cancelButton = MakeButton("Cancel", loadMenu.transform, "Cancel").gameObject;
        loadMenu.mainMenuPrefab = MainMenu;

        // One load option: a Load button with an empty label, a Properties label, then a Delete
        // button, in that child order.
        GameObject option = Node("LoadOption", root);
        MakeButton("Load", option.transform, "");
        Label("Properties", option.transform, "");
        MakeButton("Delete", option.transform, "Delete");
        loadMenu.loadOptionPrefab = option;
        return loadMenu.gameObject;
    }

    GameObject BuildInstructions() {
        InstructionsMenu instructions = Node("Instructions", root).AddComponent<InstructionsMenu>();
        Label("Text", instructions.transform, "Make a new CA or load one.\n"
            + "Board: play runs the rules, undo goes back to where the run started, fill sets random cells.\n"
            + "Draw with the brush colours; pinch to zoom.\n"
            + "States, Rules and Properties edit the automaton; save it from the first tab button.");
        MakeButton("MainMenu", instructions.transform, "Main Menu");
        instructions.mainMenuPrefab = MainMenu;
        return instructions.gameObject;
    }

    GameObject BuildSettings() {
        // The SettingsMenu component goes on the inner menu, but the canvas (menu.parent) is
        // returned. A copy therefore brings its backdrop along.
        Transform menu = Popup("SettingsPopup", "Settings");
        SettingsMenu settings = menu.gameObject.AddComponent<SettingsMenu>();
        settings.selectedColor = selectedColor;
        settings.unselectedColor = unselectedColor;
        Label("Title", menu, "Settings");
        SettingRow(menu, "Drawing", "Manual: the draw button switches drawing and moving. Automatic: one finger draws.",
            "Manual", "Manual", "Auto", "Automatic");
        SettingRow(menu, "Board Size", "Cells in a chunk of a new CA: 16 by default, 32 large.",
            "Default", "Default", "Large", "Large");
        MakeButton("Done", menu, "Done");
        return menu.parent.gameObject;
    }

    /// <summary>
    /// The button names (first, second) are separate from their shown labels. For example, "Auto"
    /// is the object's name while the user reads "Automatic".
    /// </summary>
    void SettingRow(Transform menu, string title, string help, string first, string firstLabel, string second, string secondLabel) {
        Transform row = Node(title, menu).transform;
        Label("Label", row, title);
        Transform choices = Node("Choices", row).transform;
        Label("Help", choices, help);
        Choice(first, choices, firstLabel, false);
        Choice(second, choices, secondLabel, false);
    }

    GameObject BuildTabMenu(GameObject properties, GameObject settings) {
        GameObject canvas = Node("TabCanvas", root);
        canvas.AddComponent<Canvas>();
        TabMenu tabMenu = Node("TabMenu", canvas.transform).AddComponent<TabMenu>();
        tabMenu.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 154);
        // The More button is child 0 of the tab bar, followed by the four tabs in the order Board,
        // States, Rules, Properties. Each tab gets a LayoutElement.
        SpriteButton("More", tabMenu.transform, "More");
        foreach (string tab in new string[] { "Board", "States", "Rules", "Properties" }) {
            MakeButton(tab, tabMenu.transform, tab).gameObject.AddComponent<LayoutElement>();
        }
        tabMenu.unselectedTab = Blank("UnselectedTab");
        tabMenu.selectedTab = Blank("SelectedTab");
        tabMenu.boardMenuPrefab = BuildBoardMenu();
        tabMenu.stateMenuPrefab = BuildStateMenu();
        tabMenu.ruleMenuPrefab = BuildRuleMenu();
        tabMenu.propertiesMenuPrefab = properties;
        tabMenu.settingsPopupPrefab = settings;
        tabMenu.mainMenuPrefab = MainMenu;
        // The save popup is built before the options menu because BuildOptionsMenu takes it as an
        // argument.
        tabMenu.savePopupPrefab = BuildSavePopup();
        tabMenu.optionsMenuPrefab = BuildOptionsMenu(tabMenu.savePopupPrefab);
        return canvas;
    }

    GameObject BuildBoardMenu() {
        BoardMenu boardMenu = Node("BoardMenu", root).AddComponent<BoardMenu>();
        // A separate node whose Canvas component, not the node itself, is stored as canvasPrefab.
        GameObject canvas = Node("BoardCanvas", root);
        boardMenu.canvasPrefab = canvas.AddComponent<Canvas>();
        boardMenu.playSprite = Blank("Play");
        boardMenu.pauseSprite = Blank("Pause");
        boardMenu.fastForwardSelectedSprite = Blank("FastForwardSelected");
        boardMenu.fastForwardUnselectedSprite = Blank("FastForward");
        // IconButton builds under the holder: a sprite button named after the icon, with an Icon
        // image child whose sprite is the name plus "Icon".
        boardMenu.moveButtonPrefab = IconButton("Move");
        boardMenu.drawButtonPrefab = IconButton("Draw");

        GameObject panel = Node("Options", root);
        panel.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 400);
        // BrushOptions carries a CanvasGroup and nests ScrollView, then Viewport, then Brushes.
        // BrushOptionPanel sits on that innermost node.
        GameObject brushOptions = Node("BrushOptions", panel.transform);
        brushOptions.AddComponent<CanvasGroup>();
        Transform view = Node("Viewport", Node("ScrollView", brushOptions.transform).transform).transform;
        BrushOptionPanel brushes = Node("Brushes", view).AddComponent<BrushOptionPanel>();
        Transform buttons = Node("Buttons", panel.transform).transform;
        SpriteButton("Undo", buttons, "Undo");
        // Play starts with the same play sprite object the BoardMenu holds, and FastForward with
        // the unselected one.
        SpriteButton("Play", buttons, "Play").image.sprite = boardMenu.playSprite;
        SpriteButton("FastForward", buttons, "FastForward").image.sprite = boardMenu.fastForwardUnselectedSprite;
        SpriteButton("Fill", buttons, "Fill");
        // The brush option and its selected indicator are templates under the holder, not children
        // of the panel.
        brushes.brushOptionPrefab = SpriteButton("BrushOption", root, "Brush").gameObject;
        brushes.selectedIndicatorPrefab = Node("SelectedIndicator", root);
        brushes.selectedIndicatorPrefab.AddComponent<Image>().sprite = Blank("Selected");
        boardMenu.boardOptionsPanelPrefab = panel;
        boardMenu.fillMenuPrefab = BuildFillMenu();
        return boardMenu.gameObject;
    }

    Button IconButton(string name) {
        Button b = SpriteButton(name, root, name);
        Node("Icon", b.transform).AddComponent<Image>().sprite = Blank(name + "Icon");
        return b;
    }

    GameObject BuildFillMenu() {
        // The FillMenu sits on the popup's inner menu. Its children, in order, are TotalRow
        // (label, then slider in Holder), States (label, then an empty scrolling Content), an
        // Unused label, and Buttons with Fill and Cancel.
        Transform menu = Popup("FillPopup", "FillMenu");
        FillMenu fillMenu = menu.gameObject.AddComponent<FillMenu>();
        Transform total = Node("TotalRow", menu).transform;
        Label("TotalLabel", total, "");
        MakeSlider("Total", Node("Holder", total).transform);
        Transform states = Node("States", menu).transform;
        Label("Label", states, "States");
        Node("Content", Node("Viewport", Node("ScrollView", states).transform).transform);
        Label("Unused", menu, "");
        Transform buttons = Node("Buttons", menu).transform;
        MakeButton("Fill", buttons, "Fill");
        MakeButton("Cancel", buttons, "Cancel");

        // The per-state row template: an empty label, then a Share slider inside a Holder.
        GameObject option = Node("FillOption", root);
        Label("Label", option.transform, "");
        MakeSlider("Share", Node("Holder", option.transform).transform);
        fillMenu.fillOptionPrefab = option;
        return menu.parent.gameObject;
    }

    GameObject BuildStateMenu() {
        GameObject menu = Node("StateMenu", root);
        // StateMenu sits on the innermost Content node, while its Add State button is a sibling of
        // the scroll view under StateMenu.
        StateMenu stateMenu = Node("Content", Node("Viewport", Node("ScrollView", menu.transform).transform).transform).AddComponent<StateMenu>();
        stateMenu.addButton = MakeButton("AddState", menu.transform, "Add State");

        // A state row: Row holds Name (input field and Keyboard button), Color and Remove. Picker,
        // with a CanvasGroup, follows Row as child 1.
        StateItem item = Node("StateItem", root).AddComponent<StateItem>();
        item.gameObject.AddComponent<LayoutElement>();
        Transform row = Node("Row", item.transform).transform;
        Transform name = Node("Name", row).transform;
        Node("StateName", name).AddComponent<InputField>();
        SpriteButton("Keyboard", name, "Keyboard");
        SpriteButton("Color", row, "Color");
        MakeButton("Remove", row, "Remove");
        Node("Picker", item.transform).AddComponent<CanvasGroup>();
        stateMenu.expandableStatePrefab = item.gameObject;

        // The colour picker template has three sliders in red, green, blue order.
        GameObject picker = Node("ColorPicker", root);
        MakeSlider("Red", picker.transform);
        MakeSlider("Green", picker.transform);
        MakeSlider("Blue", picker.transform);
        item.colorPickerPrefab = picker;
        return menu;
    }

    GameObject BuildRuleMenu() {
        GameObject menu = Node("RuleMenu", root);
        RuleMenu ruleMenu = Node("Content", Node("Viewport", Node("ScrollView", menu.transform).transform).transform).AddComponent<RuleMenu>();
        ruleMenu.addRuleButton = MakeButton("AddRule", menu.transform, "Add Rule");
        // The background listener is stored as a Button, not a GameObject like most other prefab
        // fields.
        ruleMenu.backgroundListenerPrefab = SpriteButton("Background", root, "Background");

        RuleItem item = Node("RuleItem", root).AddComponent<RuleItem>();
        item.gameObject.AddComponent<LayoutElement>();
        // Header child order: Label, Expand, StartSlot, Arrow, EndSlot, Remove. Conditions follows
        // Header as the item's child 1.
        Transform header = Node("Header", item.transform).transform;
        Label("Label", header, "Rule");
        SpriteButton("Expand", header, "Expand");
        DropdownSlot("Start", header);
        Label("Arrow", header, "→");
        DropdownSlot("End", header);
        MakeButton("Remove", header, "Remove");
        Node("Conditions", item.transform);
        ruleMenu.ruleItemPrefab = item.gameObject;
        // The two arrow sprites for the Expand button, pointing right and down.
        item.right = Blank("Right");
        item.down = Blank("Down");

        // A condition row has the State, Operation and Quantity slots, then its Remove button.
        GameObject condition = Node("Condition", root);
        DropdownSlot("State", condition.transform);
        DropdownSlot("Operation", condition.transform);
        DropdownSlot("Quantity", condition.transform);
        MakeButton("RemoveCondition", condition.transform, "Remove");
        item.conditionPrefab = condition;
        item.newConditionButtonPrefab = MakeButton("AddCondition", root, "").gameObject;
        item.logicButtonPrefab = DropdownSlot("Logic", root);

        // A dropdown entry for a state: the button, its empty Label, then a Swatch image.
        Button stateOption = SpriteButton("StateOption", root, "Option");
        Label("Label", stateOption.transform, "");
        Node("Swatch", stateOption.transform).AddComponent<Image>();
        item.dropdownStateOptionPrefab = stateOption.gameObject;
        item.dropdownOptionPrefab = MakeButton("Option", root, "").gameObject;
        item.bottomScrollViewPrefab = ScrollView("BottomDropdown");
        item.topScrollViewPrefab = ScrollView("TopDropdown");
        return menu;
    }

    // A slot with its dropdown button at child 0 and the holder its list opens in at child 1.
    GameObject DropdownSlot(string name, Transform parent) {
        GameObject slot = Node(name + "Slot", parent);
        MakeButton(name, slot.transform, "");
        Node("DropdownHolder", slot.transform);
        return slot;
    }

    /// <summary>
    /// A ScrollRect root with Viewport then Content below it; the ScrollRect gets no references
    /// wired here.
    /// </summary>
    GameObject ScrollView(string name) {
        GameObject view = Node(name, root);
        view.AddComponent<ScrollRect>();
        Node("Content", Node("Viewport", view.transform).transform);
        return view;
    }

    GameObject BuildOptionsMenu(GameObject savePopup) {
        Transform menu = Popup("OptionsPopup", "Options");
        OptionsMenu options = menu.gameObject.AddComponent<OptionsMenu>();
        // Button names are the labels without spaces, so "Save As" gives "SaveAs" and "Main Menu"
        // gives "MainMenu".
        foreach (string label in new string[] { "Save", "Save As", "Main Menu", "Settings", "Close" }) {
            MakeButton(label.Replace(" ", ""), menu, label);
        }
        options.savePopupPrefab = savePopup;
        return menu.parent.gameObject;
    }

    GameObject BuildSavePopup() {
        // Like the other popups, its canvas is returned so the backdrop is copied with the menu.
        Transform menu = Popup("SaveAsPopup", "SavePopup");
        SavePopup savePopup = menu.gameObject.AddComponent<SavePopup>();
        savePopup.namePropertyPrefab = namePropertyPrefab;
        savePopup.buttonPrefab = button;
        savePopup.ReplacePromptPrefab = replacePrompt;
        return menu.parent.gameObject;
    }

    // A popup is its own canvas: child 0 a full-screen backdrop button, child 1 the menu.
    Transform Popup(string name, string menuName) {
        GameObject canvas = Node(name, root);
        canvas.AddComponent<Canvas>();
        SpriteButton("Backdrop", canvas.transform, "Backdrop");
        return Node(menuName, canvas.transform).transform;
    }

    // A choice button as the menus colour it: {Button} -> [0] {Image} -> [0] Text, with an
    // optional mark image at [1].
    void Choice(string name, Transform parent, string label, bool withMark) {
        GameObject choice = Node(name, parent);
        choice.AddComponent<Button>();
        GameObject image = Node("Background", choice.transform);
        image.AddComponent<Image>();
        Label("Label", image.transform, label);
        if (withMark) {
            Node("Mark", image.transform).AddComponent<Image>();
        }
    }

    // A slider in a holder, with the text that shows its value after it.
    void SliderWithCount(string name, Transform parent) {
        Transform holder = Node(name + "Holder", parent).transform;
        MakeSlider(name, holder);
        Label("Count", holder, "");
    }

    // Unity's slider tree: [0] Background, [1] Fill Area -> [0] Fill, [2] Handle Slide Area -> [0] Handle.
    void MakeSlider(string name, Transform parent) {
        GameObject slider = Node(name, parent);
        slider.AddComponent<Slider>();
        Node("Background", slider.transform).AddComponent<Image>();
        Node("Fill", Node("Fill Area", slider.transform).transform).AddComponent<Image>();
        Node("Handle", Node("Handle Slide Area", slider.transform).transform).AddComponent<Image>();
    }

    Button MakeButton(string name, Transform parent, string label) {
        // A null sprite leaves the Image with no sprite. The label is the button's first child,
        // named "Text".
        Button b = SpriteButton(name, parent, null);
        Label("Text", b.transform, label);
        return b;
    }

    Button SpriteButton(string name, Transform parent, string sprite) {
        GameObject go = Node(name, parent);
        // Each call makes its own blank sprite named after the argument.
        go.AddComponent<Image>().sprite = sprite == null ? null : Blank(sprite);
        return go.AddComponent<Button>();
    }

    Text Label(string name, Transform parent, string label) {
        Text t = Node(name, parent).AddComponent<Text>();
        t.text = label;
        return t;
    }

    GameObject Node(string name, Transform parent) {
        GameObject go = new GameObject(name);
        // Passing false keeps the new node's local position, rotation and scale rather than its
        // world ones.
        go.transform.SetParent(parent, false);
        return go;
    }

    static Sprite Blank(string name) {
        // A 1 by 1 texture with a centred pivot. A new texture and sprite are made on every call,
        // so no two sprites are the same object.
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }
}
