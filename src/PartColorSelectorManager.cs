/*
 * One color swatch button for a named part. Update writes the label, swatch color and outline only
 * when they differ from what was last applied. The outline colour and offset come from the public
 * selected and non-selected settings. A click raises onSelected with this component, which the
 * color page uses to make it the only selected swatch.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartColorSelectorManager : MonoBehaviour
{
    public string partName;

    private Color previousColor;

    public Color currentColor;

    public Text partNameText;

    public Image buttonImage;

    public Outline buttonOutline;

    public FlexibleColorPicker colorPicker;

    public bool isSelected;

    private bool previousSelected;

    public Color selectedOutlineColor;

    public Color nonSelectedOutlineColor;

    public int selectedOutlineThickness;

    public int nonSelectedOutlineThickness;

    private Vector2 selectedOutline;

    private Vector2 nonSelectedOutline;

    public UnityEngine.Events.UnityEvent<PartColorSelectorManager> onSelected;

    public UnityEngine.Events.UnityEvent<Color> onColorUpdate;

    // Start is called before the first frame update
    void Start()
    {
        // The flag starts opposite to isSelected, which makes the first Update apply the outline.
        previousSelected = !isSelected;
        // Transparent black can never equal currentColor once Update forces alpha to 1, so the
        // first Update always paints the swatch.
        previousColor = Color.black;
        previousColor.a = 0;
        // The outline is pushed right and down by the thickness, for example 2 gives (2, -2).
        selectedOutline = new Vector2(selectedOutlineThickness, -selectedOutlineThickness);
        nonSelectedOutline = new Vector2(nonSelectedOutlineThickness, -nonSelectedOutlineThickness);
    }

    // Update is called once per frame
    void Update()
    {
        if (!partNameText.text.Equals(partName))
        {
            partNameText.text = partName;
        }
        // Any incoming alpha is replaced with fully opaque.
        currentColor.a = 1;
        if (currentColor != previousColor)
        {
            buttonImage.color = currentColor;
            previousColor = currentColor;
        }

        if (previousSelected != isSelected)
        {
            buttonOutline.effectColor = isSelected ? selectedOutlineColor : nonSelectedOutlineColor;
            buttonOutline.effectDistance = (isSelected ? selectedOutline : nonSelectedOutline);
            previousSelected = isSelected;
        }
    }

    public void onClicked()
    {
        onSelected.Invoke(this);
    }
}
