/*
 * Builds and drives the on-screen controls for a running board. SetupBoardMenu spawns a canvas,
 * places the options panel on it, wires the undo, play, fast-forward and fill buttons by child
 * position, and selects the manager's current brush. Draw mode is stored on the camera script.
 * Toggling it shows or hides the brush options group and swaps the draw/move button. The play and
 * fast-forward sprites are refreshed from the manager after fast-forward and undo. The canvas
 * belongs to this component and is destroyed with it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoardMenu : MonoBehaviour
{
    public GameObject boardOptionsPanelPrefab, fillMenuPrefab;
    public Canvas canvasPrefab;
    public Button moveButtonPrefab, drawButtonPrefab;
    public Sprite playSprite, pauseSprite, fastForwardSelectedSprite, fastForwardUnselectedSprite;

    private CAManager manager;

    private GameObject caOptionsPanel;
    private Button playButton, fastForwardButton, drawModeButton;
    private CameraScript camScript;
    private Canvas canvas;
    private CanvasGroup brushOptionsGroup;
    private BrushOptionPanel brushOptionPanel;

    /// <summary>
    /// Must run before any other public method, because it sets manager, camScript, canvas and the
    /// panel fields they all read. The panel is opened before the buttons are wired because
    /// DrawCABoardOptionButtons reads caOptionsPanel and brushOptionsGroup. Selecting the brush
    /// comes last so that brushOptionPanel is already populated.
    /// </summary>
    public void SetupBoardMenu(CAManager manager)
    {
        this.manager = manager;
        camScript = Camera.main.GetComponent<CameraScript>();
        canvas = Instantiate(canvasPrefab);
        OpenCAOptionsPanel();
        DrawCABoardOptionButtons();
        camScript.SetManager(manager);
        camScript.DrawAllowed = true;
        brushOptionPanel.OptionSelected(manager.BrushIndex);
    }

    private void OpenCAOptionsPanel()
    {
        caOptionsPanel = Instantiate(boardOptionsPanelPrefab, canvas.transform);
        // The panel prefab's child order matters: child 0 holds the brush options and child 1 the
        // button row. The option panel sits three levels under the group.
        brushOptionsGroup = caOptionsPanel.transform.GetChild(0).GetComponent<CanvasGroup>();                                              //Brush Options Outer
        brushOptionPanel = brushOptionsGroup.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<BrushOptionPanel>();               //Option Panel
        brushOptionPanel.PopulateMenu(manager);
    }

    private void DrawCABoardOptionButtons()
    {
        Transform buttonRow = caOptionsPanel.transform.GetChild(1);
        // Buttons in the row are found by position 0 to 3, so reordering the prefab's children
        // changes which action each one triggers.
        buttonRow.GetChild(0).GetComponent<Button>().onClick.AddListener(Revert);                                                           //Undo Button
        playButton = buttonRow.GetChild(1).GetComponent<Button>();                                                                          //Play button
        // Only flips Paused; this handler does not change the play sprite.
        playButton.onClick.AddListener(delegate
        {
            manager.Paused = !manager.Paused;
        });                                                                                                                                 
        fastForwardButton = buttonRow.GetChild(2).GetComponent<Button>();                                                                   //Fast forward button
        fastForwardButton.onClick.AddListener(ToggleFastForward);
        buttonRow.GetChild(3).GetComponent<Button>().onClick.AddListener(Fill);                                                             //Fill button
        SetBrushOptionsVisible();
        SpawnDrawModeButton();
    }

    public void ToggleDrawMode()
    {
        camScript.DrawModeForManual = !camScript.DrawModeForManual;
        SetBrushOptionsVisible();
        SpawnDrawModeButton();
    }

    /// <summary>
    /// Creates or replaces the single draw-mode toggle in the button row. Without auto draw the
    /// prefab follows the mode: the move prefab in draw mode, the draw prefab otherwise. The
    /// previous button is destroyed first, so only one exists. With auto draw only the draw prefab
    /// is used, and it is created once and kept.
    /// </summary>
    private void SpawnDrawModeButton()
    {
        bool drawMode = camScript.DrawModeForManual;
        if(!camScript.UseAutoDraw)
        {
            if(drawModeButton != null)
                Destroy(drawModeButton.gameObject);
            drawModeButton = Instantiate((drawMode ? moveButtonPrefab : drawButtonPrefab), caOptionsPanel.transform.GetChild(1));
            drawModeButton.onClick.AddListener(ToggleDrawMode);
            // In manual draw mode SetDrawButtonColor returns early, so only the draw-prefab button
            // gets the brush colour.
            SetDrawButtonColor(manager.Colors[manager.BrushIndex]);
        } else
        {
            if (drawModeButton == null)
            {
                drawModeButton = Instantiate(drawButtonPrefab, caOptionsPanel.transform.GetChild(1));
                drawModeButton.onClick.AddListener(ToggleDrawMode);
            }
        } 
    }

    /// <summary>
    /// Tints the button with the brush colour and its icon with a contrasting overlap colour. It is
    /// skipped while manual draw mode shows the move button.
    /// </summary>
    public void SetDrawButtonColor(Color c)
    {
        if (camScript.DrawModeForManual && !camScript.UseAutoDraw) return;
        drawModeButton.image.color = c;
        drawModeButton.transform.GetChild(0).GetComponent<Image>().color = c.GetVisibleOverlapColor();
    }

    /// <summary>
    /// Alpha, raycast blocking and interactivity are switched together, so hidden brush options
    /// neither show nor take touches.
    /// </summary>
    private void SetBrushOptionsVisible()
    {
        bool isVisible = camScript.DrawModeForManual;
        brushOptionsGroup.alpha = isVisible ? 1 : 0;
        brushOptionsGroup.blocksRaycasts = isVisible;
        brushOptionsGroup.interactable = isVisible;
    }

    public void UpdatePlaySprite()
    {
        playButton.image.sprite = manager.Paused ? playSprite : pauseSprite;
    }

    public void UpdateFastForwardSprite()
    {
        fastForwardButton.image.sprite = (manager.IsFastForwarding()) ? fastForwardSelectedSprite : fastForwardUnselectedSprite;
    }

    /// <summary>
    /// DrawAllowed acts as a guard. It is cleared before the fill menu opens, so further presses do
    /// nothing until it is set true again.
    /// </summary>
    public void Fill()
    {
        if(camScript.DrawAllowed)
        {
            camScript.DrawAllowed = false;
            Instantiate(fillMenuPrefab).GetComponentInChildren<FillMenu>().PopulateFillMenu(manager);
        }
    }

    /// <summary>
    /// Unpauses first and then toggles fast-forward. Both sprites are refreshed because both Paused
    /// and the fast-forward state may have changed.
    /// </summary>
    public void ToggleFastForward()
    {
        manager.Paused = false;
        manager.ToggleFastForward();
        UpdateFastForwardSprite();
        UpdatePlaySprite();
    }

    private void Revert()
    {
        manager.Revert();
        UpdateFastForwardSprite();
        UpdatePlaySprite();
    }

    /// <summary>
    /// Counts a screen point as on the panel when its y is below the panel's rect height. Outside
    /// manual draw mode, 150 is subtracted from that height for the hidden brush options. For
    /// example, a 400-high panel then only claims points with y below 250.
    /// </summary>
    public bool TouchOnOptionsPanel(Vector2 sP)
    {
        float optionsHeight = caOptionsPanel.GetComponent<RectTransform>().rect.height;
        if (!camScript.DrawModeForManual) {
            optionsHeight -= 150;
        }
        if (sP.y < optionsHeight)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The canvas was instantiated on its own rather than as a child of this object, so it is
    /// destroyed explicitly here.
    /// </summary>
    private void OnDestroy()
    {
        if (canvas != null)
            Destroy(canvas.gameObject);
    }

    
}
