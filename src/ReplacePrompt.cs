/*
 * Builds a yes/no prompt for a save name that already exists and reports the choice to an
 * ISaveReplacer, which then redraws or finishes its own menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReplacePrompt : MonoBehaviour {
   public Sprite redButtonSprite;
   public GameObject textPrefab, buttonPrefab;
   private Text promptText;
   private ISaveReplacer caller;

   /// <summary>
   /// Must be called right after instantiating, since Cancel and Confirm use caller, which is only
   /// set here.
   /// </summary>
   public void DrawReplacePrompt(ISaveReplacer caller, string name) {
      this.caller = caller;

      promptText = Instantiate(textPrefab, transform).GetComponent<Text>();
      promptText.text = string.Format("A CA with name \"{0}\" already exists. Do you want to replace it? \n", name);

      Button replaceButton = Instantiate(buttonPrefab, transform).GetComponent<Button>();
      replaceButton.GetComponentInChildren<Text>().text = "Replace";
      replaceButton.image.sprite = redButtonSprite;
      replaceButton.onClick.AddListener(Confirm);

      Button cancelButton = Instantiate(buttonPrefab, transform).GetComponent<Button>();
      cancelButton.GetComponentInChildren<Text>().text = "Cancel";
      cancelButton.onClick.AddListener(Cancel);
   }

   private void Cancel() {
      // The caller runs first, then the prompt removes itself whichever way the user chose.
      caller.CancelReplace();
      Destroy(gameObject);
   }

   private void Confirm() {
      caller.ConfirmReplace();
      Destroy(gameObject);
   }
}
