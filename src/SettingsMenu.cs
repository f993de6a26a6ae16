/*
 * Binds two pairs of toggle buttons found by fixed child positions. One pair picks manual or
 * automatic drawing, stored on the camera's CameraScript; the other picks default or large boards,
 * stored in PlayerPrefs under LargeBoards as 1 or 0. After any click, the matching Colors method
 * shows the chosen option's image and gives its label selectedColor. SetupSettingsMenu must run
 * before any clicks, and a null manager means the menu was opened from the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour {
   public Color selectedColor, unselectedColor;
   private CAManager manager;
   private CameraScript camScript;
   private bool useAutomaticDraw;

   private Image manualImage, autoImage, defaultBoardsImage, largeBoardsImage;
   private bool allowLargeBoards;

   public void SetupSettingsMenu(CAManager manager) {
      this.manager = manager;
      camScript = Camera.main.GetComponent<CameraScript>();

      SetupAutomaticSetting();
      SetupLargeBoardsSetting();

      // Only in-game does the parent's first child also close the menu.
      if (manager != null) {
         transform.parent.GetChild(0).GetComponent<Button>().onClick.AddListener(DoneButtonClicked);
      }
      transform.GetChild(3).GetComponent<Button>().onClick.AddListener(DoneButtonClicked);
   }

   private void SetupAutomaticSetting() {
      useAutomaticDraw = camScript.UseAutoDraw;
      // Children 1 and 2 of the option row are the manual and automatic buttons; each has an Image
      // child whose own first child is the label Text.
      Transform option = transform.GetChild(1).GetChild(1);

      Button manualButton = option.GetChild(1).GetComponent<Button>();
      manualImage = manualButton.transform.GetChild(0).GetComponent<Image>();
      manualButton.onClick.AddListener(() => { UseAutomaticDrawChanged(false); });

      Button autoButton = option.GetChild(2).GetComponent<Button>();
      autoImage = autoButton.transform.GetChild(0).GetComponent<Image>();
      autoButton.onClick.AddListener(() => { UseAutomaticDrawChanged(true); });
      SetAutoButtonColors();
      // Re-applying the loaded value writes it back to the camera script and redraws the colours.
      UseAutomaticDrawChanged(useAutomaticDraw);
   }

   private void UseAutomaticDrawChanged(bool b) {
      this.useAutomaticDraw = b;
      camScript.UseAutoDraw = useAutomaticDraw;
      SetAutoButtonColors();
   }

   private void SetAutoButtonColors() {
      SetTransparent(autoImage, !useAutomaticDraw);
      SetTransparent(manualImage, useAutomaticDraw);
      autoImage.transform.GetChild(0).GetComponent<Text>().color = useAutomaticDraw ? selectedColor : unselectedColor;
      manualImage.transform.GetChild(0).GetComponent<Text>().color = useAutomaticDraw ? unselectedColor : selectedColor;
   }

   private void SetupLargeBoardsSetting() {
      // GetInt returns 0 for a missing key, so large boards start off until chosen.
      allowLargeBoards = PlayerPrefs.GetInt("LargeBoards") == 1;

      Transform option = transform.GetChild(2).GetChild(1);

      Button defaultButton = option.GetChild(1).GetComponent<Button>();
      defaultBoardsImage = defaultButton.transform.GetChild(0).GetComponent<Image>();
      defaultButton.onClick.AddListener(() => { AllowLargeBoardsChanged(false); });

      Button largeButton = option.GetChild(2).GetComponent<Button>();
      largeBoardsImage = largeButton.transform.GetChild(0).GetComponent<Image>();
      largeButton.onClick.AddListener(() => { AllowLargeBoardsChanged(true); });
      SetLargeBoardsButtonColors();

      // Writes the key straight away, so opening the menu stores 0 even if the user never clicks.
      AllowLargeBoardsChanged(allowLargeBoards);
   }

   private void AllowLargeBoardsChanged(bool b) {
      PlayerPrefs.SetInt("LargeBoards", b ? 1 : 0);
      allowLargeBoards = b;
      SetLargeBoardsButtonColors();
   }

   private void SetLargeBoardsButtonColors() {
      SetTransparent(largeBoardsImage, !allowLargeBoards);
      SetTransparent(defaultBoardsImage, allowLargeBoards);
      largeBoardsImage.transform.GetChild(0).GetComponent<Text>().color = allowLargeBoards ? selectedColor : unselectedColor;
      defaultBoardsImage.transform.GetChild(0).GetComponent<Text>().color = allowLargeBoards ? unselectedColor : selectedColor;
   }

   /// <summary>
   /// Callers pass the inverse of the selection: the selected option's image is shown at full
   /// alpha.
   /// </summary>
   private void SetTransparent(Image img, bool transparent) {
      // A white tint keeps the sprite's own colours; alpha 0 hides the image entirely.
      img.color = transparent ? new Color(1, 1, 1, 0) : new Color(1, 1, 1, 1);
   }

   private void DoneButtonClicked() {
      Destroy(transform.parent.gameObject);
      // Drawing is re-enabled only when the menu was opened in-game; from the main menu
      // DrawAllowed is left as is.
      if (manager != null) {
         camScript.DrawAllowed = true;
      }
   }
}
