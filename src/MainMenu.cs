/*
 * Drives the title screen: five main buttons, plus a sub-menu that edits a new CASave through a
 * CAProperties panel before opening it. The curr fields keep the name, chunk sizes and hex flag
 * between redraws, so cancelling a replace prompt rebuilds the sub-menu with the values last
 * submitted. Name clashes go through ReplacePrompt, which calls back ConfirmReplace or
 * CancelReplace. Load and Instructions swap this object for a sibling menu; opening a CA destroys
 * the parent.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour, ISaveReplacer {
   public ReplacePrompt replacePromptPrefab;
   public CAProperties propertiesPrefab;
   public GameObject loadMenuPrefab, instructionsPrefab, settingsPrefab, buttonPrefab;
   private LoadMenu loadMenu;
   private CAProperties properties;
   private Button newButton, loadButton, instructionsButton, settingsButton, quitButton, cancelButton;

   string currName;
   bool currIsHex;
   int currChunkWidth, currChunkHeight;
   CASave newData;

   void Start() {
      currName = GetValidDefaultName();
      currChunkWidth = 3;
      currChunkHeight = 5;
      currIsHex = false;
      DrawMainButtons();
   }

   /// <summary>
   /// Tries CA, then CA0, CA1 and so on while the name is taken; after 1000 candidates the loop
   /// stops at CA999 without checking further.
   /// </summary>
   private string GetValidDefaultName() {
      string name = "CA";
      for (int i = 0, max = 1000; DataManager.data.NameInUse(name) && i < max; name = "CA" + i, i++);

      return name;
   }

   private void DrawMainButtons() {
      newButton = Instantiate(buttonPrefab, transform).GetComponent<Button>();
      newButton.GetComponentInChildren<Text>().text = "New CA";
      newButton.onClick.AddListener(OpenSubMenu);

      loadButton = Instantiate(buttonPrefab, transform).GetComponent<Button>();
      loadButton.GetComponentInChildren<Text>().text = "Load CA";
      loadButton.onClick.AddListener(Load);

      instructionsButton = Instantiate(buttonPrefab, transform).GetComponent<Button>();
      instructionsButton.GetComponentInChildren<Text>().text = "Instructions";
      instructionsButton.onClick.AddListener(OpenInstructions);

      settingsButton = Instantiate(buttonPrefab, transform).GetComponent<Button>();
      settingsButton.GetComponentInChildren<Text>().text = "Settings";
      settingsButton.onClick.AddListener(OpenSettings);

      quitButton = Instantiate(buttonPrefab, transform).GetComponent<Button>();
      quitButton.GetComponentInChildren<Text>().text = "Quit";
      quitButton.onClick.AddListener(() => {
         Application.Quit();
      });
   }

   void OpenSubMenu() {
      RemoveMainButtons();
      DrawSubMenu();
   }

   void CloseSubMenu() {
      RemoveSubButtons();
      DrawMainButtons();
   }

   public void Load() {
      // Spawned under the same parent, so the load menu takes this menu's place in the hierarchy.
      Instantiate(loadMenuPrefab, transform.parent);
      Destroy(gameObject);
   }

   public void OpenInstructions() {
      Instantiate(instructionsPrefab, transform.parent);
      Destroy(gameObject);
   }

   public void OpenSettings() {
      SettingsMenu settings = Instantiate(settingsPrefab).GetComponentInChildren<SettingsMenu>();
      // A null manager tells SettingsMenu it was opened from here, so it leaves DrawAllowed alone
      // and skips hooking the parent's first child.
      settings.SetupSettingsMenu(null);
   }

   public void Quit() {
      Application.Quit();
   }

   void DrawSubMenu() {
      // Built fresh from the curr fields rather than reused, so each redraw starts from the last
      // submitted values.
      newData = new CASave(currName, currChunkWidth, currChunkHeight, currIsHex);
      properties = Instantiate(propertiesPrefab, transform);
      Transform buttonHolder = CreateButtons();
      properties.DrawNewCAProperties(newData, buttonHolder.GetChild(0).GetComponentInChildren<Text>());
      // The holder starts at the scene root; passing false keeps its local values instead of
      // adjusting them to preserve its world position.
      buttonHolder.SetParent(properties.transform, false);
   }

   Transform CreateButtons() {
      Transform buttonHolder = CreateButtonHolder();

      newButton = Instantiate(buttonPrefab, buttonHolder).GetComponent<Button>();
      newButton.GetComponentInChildren<Text>().text = newData.boardProperties.isHex ? "New Hexagonal CA" : "New Square CA";
      newButton.onClick.AddListener(TryNewCA);

      cancelButton = Instantiate(buttonPrefab, buttonHolder).GetComponent<Button>();
      cancelButton.GetComponentInChildren<Text>().text = "Cancel";
      cancelButton.onClick.AddListener(CloseSubMenu);

      return buttonHolder;
   }

   /// <summary>
   /// A bare object whose LayoutElement asks the parent layout for full flexible width and at least
   /// 315 units of height. Its vertical group stacks the buttons 15 apart at their preferred
   /// heights.
   /// </summary>
   Transform CreateButtonHolder() {
      GameObject buttonHolder = new GameObject();

      LayoutElement le = buttonHolder.AddComponent<LayoutElement>();
      le.minWidth = 0;
      le.flexibleWidth = 1;
      le.minHeight = 315;

      VerticalLayoutGroup vlg = buttonHolder.AddComponent<VerticalLayoutGroup>();
      vlg.spacing = 15;
      vlg.childControlHeight = true;
      vlg.childControlWidth = true;
      vlg.childForceExpandHeight = false;
      vlg.childForceExpandWidth = false;

      return buttonHolder.transform;
   }

   public void ConfirmReplace() {
      NewCA();
   }

   /// <summary>
   /// The sub-menu was removed before the prompt opened, so declining a replace redraws it.
   /// </summary>
   public void CancelReplace() {
      DrawSubMenu();
   }

   void TryNewCA() {
      currName = newData.saveName;
      currChunkWidth = newData.boardProperties.newWidthChunks;
      currChunkHeight = newData.boardProperties.newHeightChunks;
      currIsHex = newData.boardProperties.isHex;
      // An empty name does nothing and leaves the sub-menu open.
      if (currName.Length > 0) {
         if (DataManager.data.NameInUse(currName)) {
            RemoveSubButtons();
            ReplacePrompt r = Instantiate(replacePromptPrefab, transform.parent);
            r.DrawReplacePrompt(this, currName);
         }
         else {
            NewCA();
         }
      }
   }

   void NewCA() {
      DataManager.data.OpenCA(newData);
      // Destroys the parent, taking down the whole menu above this object.
      Destroy(transform.parent.gameObject);
   }

   void RemoveMainButtons() {
      Destroy(newButton.gameObject);
      Destroy(loadButton.gameObject);
      Destroy(instructionsButton.gameObject);
      Destroy(settingsButton.gameObject);
      Destroy(quitButton.gameObject);
   }

   void RemoveSubButtons() {
      // By the time this runs the main buttons are destroyed, so child 0 is the properties panel,
      // which also holds the button holder.
      Destroy(transform.GetChild(0).gameObject);
   }
}
