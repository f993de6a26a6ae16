/*
 * Wires the in-game options popup's buttons to save, save as, return to the main menu, open
 * settings or close. It uses the TabMenu and CAManager passed to DrawMoreOptions, which must run
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour {
   public GameObject savePopupPrefab;
   private TabMenu menu;
   private CAManager manager;

   public void DrawMoreOptions(TabMenu menu, CAManager manager) {
      this.menu = menu;
      this.manager = manager;

      // The parent's first child and child 4 both close the popup.
      transform.parent.GetChild(0).GetComponent<Button>().onClick.AddListener(CloseMoreOptions);
      transform.GetChild(0).GetComponent<Button>().onClick.AddListener(Save);
      transform.GetChild(1).GetComponent<Button>().onClick.AddListener(SaveAs);
      transform.GetChild(2).GetComponent<Button>().onClick.AddListener(MainMenu);
      transform.GetChild(3).GetComponent<Button>().onClick.AddListener(Settings);
      transform.GetChild(4).GetComponent<Button>().onClick.AddListener(CloseMoreOptions);
   }

   public void CloseMoreOptions() {
      Destroy(transform.root.gameObject);
      // Closing hands drawing back to the camera script.
      Camera.main.GetComponent<CameraScript>().DrawAllowed = true;
   }

   private void Save() {
      manager.Save();
      CloseMoreOptions();
   }

   private void SaveAs() {
      // The options popup is removed before the save popup spawns; that popup's own parent-level
      // first child cancels through CancelSave.
      Destroy(transform.root.gameObject);
      SavePopup savePopup = Instantiate(savePopupPrefab).GetComponentInChildren<SavePopup>();
      savePopup.SetupSavePopup(manager);
      savePopup.transform.parent.GetChild(0).GetComponent<Button>().onClick.AddListener(() => {
         savePopup.CancelSave();
      });
   }

   private void MainMenu() {
      menu.OpenMainMenu();
      Destroy(transform.root.gameObject);
   }

   private void Settings() {
      menu.DrawSettingsPopup();
      Destroy(transform.root.gameObject);
   }
}
