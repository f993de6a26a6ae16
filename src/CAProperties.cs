/*
 * Builds a board-settings panel for a CASave by instantiating prefab rows as children of this
 * object and wiring each widget's listener to write straight into the save's name or
 * boardProperties. DrawNewCAProperties shows name, board size and a square/hex grid choice, and
 * keeps the caller's button label so it can be retitled when the grid changes.
 * DrawEditCAProperties shows name, an 8-cell or 4-cell neighborhood choice for square boards,
 * board size and step delay, then destroys the first child. Paired choice buttons share one look:
 * the chosen one gets an opaque background and selectedColor, the other a transparent background
 * and unselectedColor. Widgets are found by fixed child indices inside each prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class CAProperties : MonoBehaviour
{
    /// <summary>
    /// Tint for the label and icon of the chosen option in a pair; unselectedColor tints the other
    /// option.
    /// </summary>
    public Color selectedColor;
    public Color unselectedColor;

    public GameObject namePropertyPrefab;
    public GameObject boardPropertyPrefab;
    public GameObject gridPropertyPrefab;
    public GameObject delayPropertyPrefab;
    public GameObject neighborhoodSizePrefab;

    private Transform nameProperty;
    private Transform boardProperty;
    private Transform gridProperty;
    private Transform delayProperty;
    private Transform neighborhoodSizeProperty;

    private GameObject properties;

    private Text widthCountText;
    private Text heightCountText;
    private Text delayTimeText;
    /// <summary>
    /// Only DrawNewCAProperties assigns this, so it stays null in edit mode, and SetIsHex checks
    /// for that.
    /// </summary>
    private Text newButtonText;

    private Button useSquareButton;
    private Button useHexButton;

    private Button mooresButton;
    private Button neumannButton;

    private Image squareImage;
    private Image hexImage;

    private Image mooresImage;
    private Image neumannImage;

    /// <summary>
    /// The save being edited; every listener below writes into it directly.
    /// </summary>
    private CASave editData;

    //initialize editing
    public void DrawEditCAProperties(CASave toEdit)
    {
        editData = toEdit;
        SetupNameProperty();
        // Hex boards get no neighborhood choice here.
        if (!editData.boardProperties.isHex)
        {
            SetupNeighborhoodProperty();
        }
        SetupBoardProperty();
        SetupDelayProperty();
        // Instantiate appends new children at the end, so if this object already had children,
        // index 0 is one of those rather than a new row. Destroy takes effect at the end of the
        // frame.
        Destroy(transform.GetChild(0).gameObject);
    }

    //initialize new
    public void DrawNewCAProperties(CASave toEdit, Text buttonText)
    {
        editData = toEdit;
        SetupNameProperty();
        SetupBoardProperty();
        SetupGridProperty();
        newButtonText = buttonText;
    }


    void SetupNameProperty()
    {
        nameProperty = Instantiate(namePropertyPrefab, transform).transform;
        var f = nameProperty.GetComponentInChildren<InputField>();
        f.text = editData.saveName;
        f.onValueChanged.AddListener(NameFieldChanged);
    }

    void NameFieldChanged(string newName)
    {
        editData.saveName = newName;
    }

    void SetupBoardProperty()
    {
        boardProperty = Instantiate(boardPropertyPrefab, transform).transform;
        var widthSlider = boardProperty.GetChild(1).GetComponentInChildren<Slider>();
        widthCountText = boardProperty.GetChild(1).GetComponentInChildren<Text>();
        // Starts at one chunk's size, which is also the total a slider at 1 shows. If the saved
        // count differs, assigning the slider value below fires WidthChanged, which rewrites this
        // label.
        widthCountText.text = (Metric.ChunkSizeW(editData.boardProperties.isLargeBoard)).ToString();

        var heightSlider = boardProperty.GetChild(3).GetComponentInChildren<Slider>();
        heightCountText = boardProperty.GetChild(3).GetComponentInChildren<Text>();
        heightCountText.text = (Metric.ChunkSizeH(editData.boardProperties.isLargeBoard)).ToString();

        widthSlider.minValue = 1;
        widthSlider.maxValue = 10;
        heightSlider.minValue = 1;
        heightSlider.maxValue = 10;

        // Listeners are attached before the saved counts are assigned, so that assignment can fire
        // them and the labels show the real totals.
        widthSlider.onValueChanged.AddListener(WidthChanged);
        heightSlider.onValueChanged.AddListener(HeightChanged);

        widthSlider.value = editData.boardProperties.newWidthChunks;
        heightSlider.value = editData.boardProperties.newHeightChunks;
    }

    void WidthChanged(float f)
    {
        // The slider is not limited to whole numbers here, so drag values can be fractional; they
        // are rounded and then clamped into 1..10 chunks. Example: 3.6 becomes 4, and the label
        // shows 4 × ChunkSizeW.
        int rounded = Mathf.RoundToInt(f);
        rounded = rounded > 10 ? 10 : rounded;
        rounded = rounded <= 0 ? 1 : rounded;
        editData.boardProperties.newWidthChunks = rounded;
        widthCountText.text = (rounded * Metric.ChunkSizeW(editData.boardProperties.isLargeBoard)).ToString();
    }

    void HeightChanged(float f)
    {
        // Same rounding and 1..10 clamp as WidthChanged, using the height chunk size.
        int rounded = Mathf.RoundToInt(f);
        rounded = rounded > 10 ? 10 : rounded;
        rounded = rounded <= 0 ? 1 : rounded;
        editData.boardProperties.newHeightChunks = rounded;
        heightCountText.text = (rounded * Metric.ChunkSizeH(editData.boardProperties.isLargeBoard)).ToString();
    }

    void SetupGridProperty()
    {
        gridProperty = Instantiate(gridPropertyPrefab, transform).transform;
        useSquareButton = gridProperty.GetChild(1).GetComponent<Button>();
        squareImage = useSquareButton.transform.GetChild(0).GetComponent<Image>();
        useHexButton = gridProperty.GetChild(2).GetComponent<Button>();
        hexImage = useHexButton.transform.GetChild(0).GetComponent<Image>();

        // Each lambda passes a fixed choice, so one handler serves both buttons.
        useSquareButton.onClick.AddListener(() => { SetIsHex(false); });
        useHexButton.onClick.AddListener(() => { SetIsHex(true); });

        SetSquareButtonColors();
        SetHexButtonColors();
    }

    void SetIsHex(bool useHex)
    {
        // Clicking the option that is already chosen changes nothing. Switching also resets the
        // neighbor count: 6 for hex, 8 for square.
        if (editData.boardProperties.isHex != useHex)
        {
            editData.boardProperties.isHex = useHex;
            editData.boardProperties.neighborHoodSize = (useHex) ? 6 : 8;
            SetSquareButtonColors();
            SetHexButtonColors();

            if (newButtonText != null)
            {
                // Retitles the caller's create button to match the grid type.
                newButtonText.text = (useHex) ? "New Hexagonal CA" : "New Square CA";
            }        
        }
    }

    void SetSquareButtonColors()
    {

        // The square option counts as chosen when isHex is false, so its background is made
        // transparent only when hex is chosen.
        bool useHex = editData.boardProperties.isHex;
        SetTransparent(squareImage, useHex);
        var color = useHex ? unselectedColor : selectedColor;
        squareImage.transform.GetChild(0).GetComponent<Text>().color = color;
        squareImage.transform.GetChild(1).GetComponent<Image>().color = color;
    }

    void SetHexButtonColors()
    {
        bool useHex = editData.boardProperties.isHex;
        // Mirror of SetSquareButtonColors: hex is chosen when isHex is true.
        SetTransparent(hexImage, !useHex);
        var color = useHex ? selectedColor : unselectedColor;
        hexImage.transform.GetChild(0).GetComponent<Text>().color = color;
        hexImage.transform.GetChild(1).GetComponent<Image>().color = color;
    }

    /// <summary>
    /// Callers pass true for the choice that is not selected, so only the selected one keeps its
    /// background.
    /// </summary>
    void SetTransparent(Image img, bool transparent)
    {
        // Keeps the background white and switches its alpha between 0 (hidden) and 1.
        img.color = (transparent) ? new Color(1, 1, 1, 0) : new Color(1, 1, 1, 1);
    }

    void SetupNeighborhoodProperty()
    {
        neighborhoodSizeProperty = Instantiate(neighborhoodSizePrefab, transform).transform;
        // Unlike the grid row, both buttons sit one level deeper, under child 1.
        mooresButton = neighborhoodSizeProperty.GetChild(1).GetChild(1).GetComponent<Button>();
        mooresImage = mooresButton.transform.GetChild(0).GetComponent<Image>();
        neumannButton = neighborhoodSizeProperty.GetChild(1).GetChild(2).GetComponent<Button>();
        neumannImage = neumannButton.transform.GetChild(0).GetComponent<Image>();

        mooresButton.onClick.AddListener(() => { SetNeighborhoodSize(true); });
        neumannButton.onClick.AddListener(() => { SetNeighborhoodSize(false); });

        SetMooreButtonColors();
        SetNeumannButtonColors();
    }

    /// <summary>
    /// true stores 8 neighbors, false stores 4.
    /// </summary>
    void SetNeighborhoodSize(bool useMoores)
    {
        if (useMoores)
        {
            editData.boardProperties.neighborHoodSize = 8;
        }
        else
        {
            editData.boardProperties.neighborHoodSize = 4;
        }

        SetMooreButtonColors();
        SetNeumannButtonColors();
    }

    void SetMooreButtonColors()
    {
        // The selection is derived from the stored size, so any value other than 8 shows the
        // 4-cell button as chosen.
        bool useMoores = editData.boardProperties.neighborHoodSize == 8;
        var color = useMoores ? selectedColor : unselectedColor;
        mooresImage.transform.GetChild(0).GetComponent<Text>().color = color;
        SetTransparent(mooresImage, !useMoores);
    }

    void SetNeumannButtonColors()
    {
        bool useMoores = editData.boardProperties.neighborHoodSize == 8;
        var color = useMoores ? unselectedColor : selectedColor;
        neumannImage.transform.GetChild(0).GetComponent<Text>().color = color;
        SetTransparent(neumannImage, useMoores);
    }

    void SetupDelayProperty()
    {
        delayProperty = Instantiate(delayPropertyPrefab, transform).transform;
        var delayTimeSlider = delayProperty.GetChild(1).GetComponentInChildren<Slider>();
        delayTimeText = delayProperty.GetChild(1).GetComponentInChildren<Text>();

        // Delay can be any fraction from 0 to 2.
        delayTimeSlider.minValue = 0.0f;
        delayTimeSlider.maxValue = 2;
        delayTimeSlider.onValueChanged.AddListener(DelayTimeChanged);
        // This fires DelayTimeChanged, and so refreshes the label, only if the value differs from
        // the slider's current one.
        delayTimeSlider.value = editData.boardProperties.delayTime;
    }

    void DelayTimeChanged(float f)
    {
        editData.boardProperties.delayTime = f;
        // Truncates rather than rounds: 0.999 shows as "0.99", while 1.5 stays "1.5".
        string s = f.ToString();
        if (s.Length > 4)
        {
            s = s.Substring(0, 4);
        }
        delayTimeText.text = s;
    }
}
