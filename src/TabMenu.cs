/*
 * Runs a four-tab editing panel in which exactly one menu prefab instance is open at a time, and a
 * more-options popup opens settings, save-as or the main menu. SetupTabPanel must run first,
 * because it fills in the canvas, camera script and manager that every other method uses. Changing
 * tabs pauses the manager, turns drawing off, destroys the old menu and builds the new one.
 * Leaving the board tab snapshots the automaton into editData and destroys the board. The state,
 * rule and properties menus are given that snapshot, and the board is redrawn from it when the
 * board tab opens again.
 */
using UnityEngine;
using UnityEngine.UI;

public interface IDrawHandler {
  void Setup(CameraScript camScript);
  void SetDisabled(bool disable);
}

//Interface for overwriting a CASave with another
public interface ISaveReplacer {
  void ConfirmReplace();
  void CancelReplace();
}

public class TabMenu : MonoBehaviour
{
  public GameObject boardMenuPrefab;
  public GameObject stateMenuPrefab;
  public GameObject ruleMenuPrefab;
  public GameObject propertiesMenuPrefab;
  public GameObject optionsMenuPrefab;
  public GameObject settingsPopupPrefab;
  public GameObject mainMenuPrefab;
  public GameObject savePopupPrefab;

  public Sprite unselectedTab;
  public Sprite selectedTab;

  public Canvas canvasPrefab;

  const float unselectedTabMinH = 142.0f;
  const float selectedTabMinH = 154.0f;

  /// <summary>
  /// Stays null until the board menu has been closed once, because CloseBoardMenu is the only place
  /// that assigns it.
  /// </summary>
  private CASave editData = null;
  private CameraScript camScript;
  private CAManager manager;
  private OptionsMenu moreOptionsPopup;
  private GameObject openMenu;
  /// <summary>
  /// Ranges over 0 to 3, with 0 being the board tab. A tab's Transform is the child at currTabOpen
  /// + 1, since child 0 is the more-options button.
  /// </summary>
  private int currTabOpen;

  private Canvas canvas;
  #region Accessors
  public CASave EditData {
    get {return editData;}
  }
  #endregion
  #region Setup
  void Awake () {
  }

  public void SetupTabPanel(CAManager manager) {
    canvas = transform.parent.GetComponent<Canvas>();
    camScript = Camera.main.GetComponent<CameraScript>();

    this.manager = manager;
    //Setup More Options Button
    GameObject moreOptionsButton = transform.GetChild(0).gameObject;

    moreOptionsButton.GetComponent<Button>().onClick.AddListener(DrawOptionsPopup);

    //Draw tabs
    currTabOpen = 0;
    // currTabOpen is zeroed before this loop so that tab 0 is drawn selected with a min height of
    // 154 and tabs 1 to 3 are drawn with 142.
    for (int i = 0; i < 4; i++) { DrawTab(i); }
    OpenMenu(0);
  }

  void DrawTab(int i) {
    Transform tab = transform.GetChild(i + 1);
    // The lambda captures the parameter i of this call, so each tab's listener reports its own
    // index.
    tab.GetComponent<Button>().onClick.AddListener(() => {
      this.TabClicked(i);
    });
    tab.GetComponent<Button>().image.sprite = currTabOpen == i ? selectedTab : unselectedTab;
    tab.GetComponent<LayoutElement>().minHeight = currTabOpen == i ? selectedTabMinH : unselectedTabMinH;
  }
#endregion

  public void TabClicked(int index) {
    // Clicking the tab that is already open does nothing, so its menu is not rebuilt.
    if (index != currTabOpen) {
      Transform currentTab = transform.GetChild(currTabOpen + 1);
      currentTab.GetComponent<Button>().image.sprite = unselectedTab;
      currentTab.GetComponent<LayoutElement>().minHeight = unselectedTabMinH;

      Transform newTab = transform.GetChild(index + 1);
      newTab.GetComponent<Button>().image.sprite = selectedTab;
      newTab.GetComponent<LayoutElement>().minHeight = selectedTabMinH;

      manager.Paused = true;
      camScript.DrawAllowed = false;

      // CloseMenu must run before OpenMenu, because it reads currTabOpen to decide whether to save
      // the board, and OpenMenu overwrites currTabOpen.
      CloseMenu();
      OpenMenu(index);
    }
  }

  private void CloseMenu() {
    if (currTabOpen == 0) { CloseBoardMenu(); }

    Destroy(openMenu);
  }

  private void OpenMenu(int index) {
    this.currTabOpen = index;

    if (index == 0) { OpenBoardMenu(); }
    else if (index == 1) { OpenStateMenu(); }
    else if (index == 2) { OpenRuleMenu(); }
    else if (index == 3) { OpenPropertiesMenu(); }
  }

  private void CloseBoardMenu() {
    camScript.DrawAllowed = false;
    // The data is captured before DestroyBoard is called, so the board can later be redrawn from
    // editData.
    editData = manager.GetSaveableData();
    manager.DestroyBoard();
  }

  private void OpenBoardMenu() {
    // The board is redrawn only when the manager reports it is not drawn, such as after
    // CloseBoardMenu has destroyed it.
    if (!manager.Drawn) { manager.DrawBoard(new CAData(this.editData)); }

    openMenu = Instantiate(boardMenuPrefab, canvas.transform);
    openMenu.GetComponent<BoardMenu>().SetupBoardMenu(manager);
  }

  private void OpenStateMenu() {
    openMenu = Instantiate(stateMenuPrefab, canvas.transform);
    // The StateMenu component sits three first-child levels deep in the prefab, so the prefab's
    // hierarchy must keep that shape.
    StateMenu stateMenu = openMenu.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<StateMenu>();
    stateMenu.PopulateMenu(editData, manager);
  }

  private void OpenRuleMenu() {
    openMenu = Instantiate(ruleMenuPrefab, canvas.transform);
    RuleMenu ruleMenu = openMenu.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<RuleMenu>();
    ruleMenu.PopulateMenu(editData);

  }

  private void OpenPropertiesMenu() {
    openMenu = Instantiate(propertiesMenuPrefab, canvas.transform);
    openMenu.GetComponent<CAProperties>().DrawEditCAProperties(editData);
  }

  public void SetDrawButtonColor(Color c) {
    // Only BoardMenu has this button, so the call is dropped on every other tab.
    if (currTabOpen == 0) {
      openMenu.GetComponent<BoardMenu>().SetDrawButtonColor(c);
    }
  }

  public bool TouchOnGUI(Vector2 sP) {
    // On any tab other than the board tab, no touch counts as being on the GUI.
    if (currTabOpen != 0) { return false; }
    return openMenu.GetComponent<BoardMenu>().TouchOnOptionsPanel(sP) ||
      TouchOnTabsPanel(sP);
  }

  private bool TouchOnTabsPanel(Vector2 sP) {
    float height = this.GetComponent<RectTransform>().rect.height;
    // Screen y grows upward, so this tests the top strip of the screen. For example, with a screen
    // height of 1920 and a panel height of 200, any touch with y of 1720 or more counts as being
    // on the panel.
    if (sP.y >= Screen.height - height) {
      return true;
    }

    return false;
  }

  public void UpdatePlaySprite() {
    if (currTabOpen == 0) {
      openMenu.GetComponent<BoardMenu>().UpdatePlaySprite();
    }
  }

  public void UpdateFastForwardSprite() {
    if (currTabOpen == 0) {
      openMenu.GetComponent<BoardMenu>().UpdateFastForwardSprite();
    }
  }

  public void DrawOptionsPopup() {
    camScript.DrawAllowed = false;
    manager.Paused = true;

    moreOptionsPopup = Instantiate(optionsMenuPrefab).GetComponentInChildren<OptionsMenu>();
    moreOptionsPopup.DrawMoreOptions(this, manager);
  }

  public void OpenMainMenu() {
    // CloseMenu runs first, so when the board tab is open the board is snapshotted and destroyed
    // before the whole CA is torn down. Destroying the canvas last also removes this panel.
    CloseMenu();
    manager.DestroyCA();

    // This relies on DrawOptionsPopup having already set moreOptionsPopup.
    Destroy(moreOptionsPopup.gameObject);
    Instantiate(mainMenuPrefab);
    Destroy(canvas.gameObject);
  }

  public void DrawSettingsPopup() {
    // The settings popup takes the place of the options popup and leaves the manager paused.
    Destroy(moreOptionsPopup.gameObject);
    manager.Paused = true;

    Instantiate(settingsPopupPrefab).GetComponentInChildren<SettingsMenu>().SetupSettingsMenu(manager);
  }

  public void DrawSaveAsPopup() {
    SavePopup savePopup = Instantiate(savePopupPrefab).GetComponentInChildren<SavePopup>();
    savePopup.SetupSavePopup(manager);

    // The first child under the popup's parent has its Button wired so that clicking it cancels
    // the save.
    savePopup.transform.parent.GetChild(0).GetComponent<Button>().onClick.AddListener(() => {
      savePopup.CancelSave();
    });
  }
}
