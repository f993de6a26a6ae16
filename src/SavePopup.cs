/*
 * Runs the save-as dialog for a CAManager. SetupSavePopup seeds the name field with the current
 * save name, typing keeps newName in step, and Save writes through manager.SaveAs. A taken name
 * swaps the form for a ReplacePrompt under the parent, and this popup, as ISaveReplacer, either
 * saves or redraws the form.
 */
using UnityEngine;
using UnityEngine.UI;

public class SavePopup : MonoBehaviour, ISaveReplacer {
   public GameObject namePropertyPrefab, buttonPrefab, ReplacePromptPrefab;
   private CAManager manager;
   private string newName;
   private Button confirmButton;
   private Button cancelButton;

   private Text saveText;
   private InputField nameField;
   private Transform nameProperty;

   public void SetupSavePopup(CAManager manager) {
      this.manager = manager;
      this.newName = manager.GetCurrentSaveName();

      DrawSaveAsMenu();
   }

   private void DrawSaveAsMenu() {
      nameProperty = Instantiate(namePropertyPrefab, transform).transform;
      nameProperty.GetChild(0).GetComponent<Text>().text = "Save As:";
      nameField = nameProperty.GetChild(1).GetComponent<InputField>();
      nameField.text = newName;
      // Every edit updates newName, which TryToSave reads.
      nameField.onValueChanged.AddListener(SaveNameChanged);

      confirmButton = Instantiate(buttonPrefab, transform).GetComponent<Button>();
      confirmButton.GetComponentInChildren<Text>().text = "Save";
      confirmButton.onClick.AddListener(TryToSave);

      cancelButton = Instantiate(buttonPrefab, transform).GetComponent<Button>();
      cancelButton.GetComponentInChildren<Text>().text = "Cancel";
      cancelButton.onClick.AddListener(CancelSave);
   }

   public void SaveNameChanged(string s) {
      newName = s;
   }

   public void TryToSave() {
      // An empty name is ignored and the dialog stays open.
      if (newName.Length > 0) {
         if (DataManager.data.NameInUse(newName)) {
            RemoveSaveAsMenu();
            ReplacePrompt r = Instantiate(ReplacePromptPrefab, transform.parent).GetComponent<ReplacePrompt>();
            r.DrawReplacePrompt(this, newName);
         }
         else {
            Save();
         }
      }
   }

   private void Save() {
      manager.SaveAs(newName);
      Camera.main.GetComponent<CameraScript>().DrawAllowed = true;
      // Destroys the parent, so the whole popup above this object closes.
      Destroy(transform.parent.gameObject);
   }

   /// <summary>
   /// Drawing on the board is turned back on when the dialog closes, saved or not.
   /// </summary>
   public void CancelSave() {
      Camera.main.GetComponent<CameraScript>().DrawAllowed = true;
      Destroy(transform.parent.gameObject);
   }

   /// <summary>
   /// Only the form elements go; this object stays alive so CancelReplace can draw into it again.
   /// </summary>
   private void RemoveSaveAsMenu() {
      Destroy(nameProperty.gameObject);
      Destroy(confirmButton.gameObject);
      Destroy(cancelButton.gameObject);
   }

   public void CancelReplace() {
      // newName still holds the rejected text, so the redrawn field shows it for editing.
      DrawSaveAsMenu();
   }

   public void ConfirmReplace() {
      Save();
   }
}
