/*
 * Wires the second child's button so that clicking it spawns a new main menu and destroys this
 * menu's parent object.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstructionsMenu : MonoBehaviour {
   public GameObject mainMenuPrefab;

   void Start() {
      transform.GetChild(1).GetComponent<Button>().onClick.AddListener(OpenMainMenu);
   }

   void OpenMainMenu() {
      Instantiate(mainMenuPrefab);
      Destroy(transform.parent.gameObject);
   }
}
