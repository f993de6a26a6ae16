/*
 * Lists each loadable save as a row built from a prefab. Each row's label and property text come
 * from DataManager's parallel arrays, and its load and delete buttons are wired by row index.
 * Loading destroys the whole menu hierarchy; deleting rebuilds every row from fresh data, so
 * indices track the current list.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadMenu : MonoBehaviour {
   public GameObject loadOptionPrefab, mainMenuPrefab, cancelButton;
   private GameObject[] loadOptions;
   private string[] optionNames;
   private string[] gridProperties;

   void Start() {
      SetupLoadMenu();
   }

   private void SetupLoadMenu() {
      optionNames = DataManager.data.GetLoadableNames();
      gridProperties = DataManager.data.GetLoadableProperties();
      
      loadOptions = new GameObject[optionNames.Length];
      for (int i = 0; i < optionNames.Length; i++) {
         loadOptions[i] = Instantiate(loadOptionPrefab, transform);
         loadOptions[i].transform.GetChild(0).GetComponentInChildren<Text>().text = optionNames[i];
         loadOptions[i].transform.GetChild(1).GetComponent<Text>().text = gridProperties[i];
         // Each lambda captures its own copy; capturing the for-loop variable i would give every
         // button the final value, optionNames.Length.
         int opt = i;
         loadOptions[i].transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => {
            OptionSelected(opt);
         });
         loadOptions[i].transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => {
            DeleteSave(opt);
         });
      }

      // Setup reruns after every delete, so old listeners are cleared to keep a single
      // LoadMainMenu handler.
      cancelButton.GetComponent<Button>().onClick.RemoveAllListeners();
      cancelButton.GetComponent<Button>().onClick.AddListener(LoadMainMenu);
   }

   public void OptionSelected(int i) {
      DataManager.data.LoadCA(i);
      Destroy(transform.root.gameObject);
   }

   public void DeleteSave(int i) {
      DataManager.data.DeleteSave(i);
      DeleteLoadMenu();
      SetupLoadMenu();
   }

   private void DeleteLoadMenu() {
      // Uses the previous optionNames length, which matches loadOptions, so this must run before
      // SetupLoadMenu replaces both arrays.
      for (int i = 0; i < optionNames.Length; i++) {
         Destroy(loadOptions[i]);
      }
   }

   public void LoadMainMenu() {
      Instantiate(mainMenuPrefab);
      Destroy(transform.root.gameObject);
   }
}
