/*
 * Drives one row of the state list: an editable name, a color swatch button and a picker with red,
 * green and blue sliders that opens and closes under the row. It keeps its own StateSave, applies
 * each name or color edit to it, then hands the whole value to StateMenu.UpdateStateValues at its
 * current stateIndex. StateMenu keeps that index current through UpdateIndex after removals.
 * SetupItem must run first, since it finds the parent menu, builds the picker and starts the row
 * collapsed.
 */
using UnityEngine;
using UnityEngine.UI;

public class StateItem : MonoBehaviour
{
    public GameObject colorPickerPrefab;

    private StateMenu parentMenu;
    private GameObject colorPicker;
    private bool colorPickerOpen;
    private int stateIndex;
    private StateSave state;
    private Color TempColor;
    private Slider[] colorSliders;
    private InputField textField;

    /// <summary>
    /// Each row picks one channel per slider: row 0 is red, row 1 green, row 2 blue.
    /// </summary>
    private int[,] idMatrix = new int[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
    /// <summary>
    /// delegateIndexs[k] equals k, so each slider's listener reports its own index.
    /// </summary>
    private int[] delegateIndexs = new int[] { 0, 1, 2 };

    private void Awake()
    {
        colorPickerOpen = false;
        idMatrix = new int[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
    }

    //unity gui
    public void SetupItem(StateSave s, int sI)
    {
        parentMenu = GetComponentInParent<StateMenu>();
        stateIndex = sI;
        state = s;
        SetupNameField();
        SetupColorButton();
        SetupColorPicker();
        HideContents();
    }

    //control visible elements
    void SetupNameField()
    {
        textField = transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<InputField>();
        textField.text = state.name;
        textField.onValueChanged.AddListener(UpdateName);
        transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Button>().onClick.AddListener(OpenKeyboard);
    }

    void OpenKeyboard()
    {
        // Gives the name field focus when the button beside it is clicked.
        textField.Select();
    }

    void SetupColorButton()
    {
        ColorButton().onClick.AddListener(EditColor);
        ColorButton().GetComponent<Image>().color = GetStateColor();
    }

    //color picker
    public void SetupColorPicker()
    {
        colorPicker = Instantiate(colorPickerPrefab, transform.GetChild(1));
        SetupColorPickerSliders();
    }

    void SetupColorPickerSliders()
    {
        TempColor = GetStateColor();
        colorSliders = new Slider[3];
        SetupSlider(0);
        SetupSlider(1);
        colorSliders[1].value = state.g;
        SetupSlider(2);
        colorSliders[2].value = state.b;
    }

    void SetupSlider(int colorIndex)
    {
        InitializeSlider(colorIndex);
    }

    void InitializeSlider(int colorIndex)
    {
        colorSliders[colorIndex] = colorPicker.transform.GetChild(colorIndex).GetComponent<Slider>();
        // Handles get the pure channel color; for example, slider 1 gets (0, 1, 0).
        Color c = new Color(idMatrix[colorIndex, 0], idMatrix[colorIndex, 1], idMatrix[colorIndex, 2]);
        SliderHandleImage(colorIndex).color = c;
        if (colorIndex == 0)
        {
            colorSliders[0].value = state.r;
        }
        else if (colorIndex == 1)
        {
            colorSliders[1].value = state.g;
        }
        else
        {
            colorSliders[2].value = state.b;
        }
        UpdateSliderColor(colorIndex);
        // The listener is attached after the initial value is set, so setup does not trigger
        // ColorChanged.
        colorSliders[colorIndex].onValueChanged.AddListener((float v) => { ColorChanged(delegateIndexs[colorIndex]); });
    }

    void UpdateSliderColor(int colorIndex)
    {
        // Shows only this slider's channel of the current color. Example: with TempColor (0.4,
        // 0.7, 0.2), slider 0 becomes (0.4, 0, 0).
        Color c = new Color(idMatrix[colorIndex, 0] * TempColor.r, idMatrix[colorIndex, 1] * TempColor.g, idMatrix[colorIndex, 2] * TempColor.b);
        SliderBackgroundImage(colorIndex).color = c;
        SliderFillImage(colorIndex).color = c;
    }

    //update parent
    public void UpdateIndex(int newIndex)
    {
        stateIndex = newIndex;
    }

    public void UpdateName(string s)
    {
        state.name = s;
        parentMenu.UpdateStateValues(state, stateIndex);
    }

    public void EditColor()
    {
        if (!colorPickerOpen)
        {
            ShowContents();
        }
        else
        {
            HideContents();
        }
    }

    public void ColorChanged(int i)
    {
        // Rebuilt from all three sliders so that a change to one keeps the other channels. Only
        // slider i is recolored, because each slider's tint depends on its own channel alone.
        TempColor = new Color(colorSliders[0].value, colorSliders[1].value, colorSliders[2].value);
        state.r = TempColor.r;
        state.g = TempColor.g;
        state.b = TempColor.b;
        parentMenu.UpdateStateValues(state, stateIndex);
        UpdateSliderColor(i);
        // Same image that ColorButton uses, so the swatch follows the edit live.
        transform.GetChild(0).GetChild(1).GetComponent<Image>().color = TempColor;
    }

    public void ShowContents()
    {
        // Hides the picker through its CanvasGroup instead of destroying it; with raycasts and
        // interaction off, clicks pass through while it is hidden.
        transform.GetChild(1).GetComponent<CanvasGroup>().alpha = 1;
        transform.GetChild(1).GetComponent<CanvasGroup>().blocksRaycasts = true;
        transform.GetChild(1).GetComponent<CanvasGroup>().interactable = true;
        colorPickerOpen = true;
        GetComponent<LayoutElement>().minHeight = 330 + 132; 
        // Resyncs the working color with the stored state each time the picker opens.
        TempColor = new Color(state.r, state.g, state.b);
    }

    public void HideContents()
    {
        transform.GetChild(1).GetComponent<CanvasGroup>().alpha = 0;
        transform.GetChild(1).GetComponent<CanvasGroup>().blocksRaycasts = false;
        transform.GetChild(1).GetComponent<CanvasGroup>().interactable = false;
        colorPickerOpen = false;
        // Collapsed height; the expanded height is 462.
        GetComponent<LayoutElement>().minHeight = 150;
    }

    Color GetStateColor() { return new Color(state.r, state.g, state.b); }

    Button ColorButton() { return transform.GetChild(0).GetChild(1).GetComponent<Button>(); }

    Image SliderBackgroundImage(int sliderIndex) { return colorSliders[sliderIndex].transform.GetChild(0).GetComponent<Image>(); }

    Image SliderFillImage(int sliderIndex) { return colorSliders[sliderIndex].transform.GetChild(1).GetChild(0).GetComponent<Image>(); }

    Image SliderHandleImage(int sliderIndex) { return colorSliders[sliderIndex].transform.GetChild(2).GetChild(0).GetComponent<Image>(); }
}
