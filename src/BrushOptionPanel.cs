/*
 * Shows one button per manager colour and tracks which one is the brush. PopulateMenu must run
 * first; it creates buttons whose clicks call OptionSelected with their index. OptionSelected
 * stores that index on the manager and moves one shared indicator onto the chosen button, tinted
 * to contrast with it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BrushOptionPanel : MonoBehaviour
{
    public GameObject brushOptionPrefab, selectedIndicatorPrefab;

    private GameObject[] brushOptions;
    private CAManager manager;
    private Transform selectedIndicator;
    private Color[] colors;
    
    public void PopulateMenu(CAManager manager)
    {
        this.manager = manager;
        colors = manager.Colors;
        brushOptions = new GameObject[colors.Length];

        // populate buttons
        for(int i = 0; i < colors.Length; i++)
        {
            DrawBrushOption(i);
        }
    }

    private void DrawBrushOption(int i)
    {
        brushOptions[i] = Instantiate(brushOptionPrefab, transform, false);
        brushOptions[i].GetComponent<Image>().color = colors[i];
        // Each pass calls DrawBrushOption with its own parameter i, so each lambda captures a
        // distinct index.
        brushOptions[i].GetComponent<Button>().onClick.AddListener(delegate { OptionSelected(i); });
    }

    public void OptionSelected(int i)
    {
        manager.BrushIndex = i;
        SetSelectedIndicator(i);
    }

    private void SetSelectedIndicator(int i)
    {
        if(selectedIndicator == null)
        {
            // Created on the first selection and reused afterwards. Reparenting it to the chosen
            // button makes it follow that button.
            selectedIndicator = Instantiate(selectedIndicatorPrefab, transform).transform;
        }
        selectedIndicator.position = brushOptions[i].transform.position;
        selectedIndicator.SetParent(brushOptions[i].transform);
        PickBestIndicatorColor(i);
    }

    private void PickBestIndicatorColor(int i)
    {
        selectedIndicator.GetComponent<Image>().color = brushOptions[i].GetComponent<Button>().image.color.GetVisibleOverlapColor();
    }
}
