/*
 * Edits fifteen appearance colors through one shared color picker. Start seeds local copies of the
 * colors from the appearance, gives each part selector its color and selects the first selector.
 * Clicking a selector makes it the only selected one and loads its stored color into the picker.
 * Picker changes go through onColorChanged to the selected selector. The stored colors and the
 * appearance change only through the setX methods, which store one color and resend the full set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ColorSelectionPageManager : MonoBehaviour
{
    public PolytopeAppearance appearance;

    /// <summary>
    /// The selector the picker is editing. It is null until Start selects the first one.
    /// </summary>
    private PartColorSelectorManager selectedManager;


    /// <summary>
    /// Filled in Start with skin first, so skin is selected when the page opens.
    /// </summary>
    private List<PartColorSelectorManager> colorManagers = new List<PartColorSelectorManager>();

    public FlexibleColorPicker colorPicker;

    /// <summary>
    /// Local copies of the appearance colors. Each is read back by getColorFromPartColor when its
    /// selector is clicked.
    /// </summary>
    Color skinColor;

    Color eyesColor;

    Color scleraColor;

    Color hairColor;

    Color lipsColor;

    Color scarsColor;

    Color cloth1Color;

    Color cloth2Color;

    Color cloth3Color;

    Color leather1Color;

    Color leather2Color;

    Color leather3Color;

    Color metal1Color;

    Color metal2Color;

    Color metal3Color;

    public PartColorSelectorManager skinColorSelector;

    public PartColorSelectorManager eyesColorSelector;

    public PartColorSelectorManager scleraColorSelector;

    public PartColorSelectorManager hairColorSelector;

    public PartColorSelectorManager lipsColorSelector;

    public PartColorSelectorManager scarsColorSelector;

    public PartColorSelectorManager cloth1ColorSelector;

    public PartColorSelectorManager cloth2ColorSelector;

    public PartColorSelectorManager cloth3ColorSelector;

    public PartColorSelectorManager leather1ColorSelector;

    public PartColorSelectorManager leather2ColorSelector;

    public PartColorSelectorManager leather3ColorSelector;

    public PartColorSelectorManager metal1ColorSelector;

    public PartColorSelectorManager metal2ColorSelector;

    public PartColorSelectorManager metal3ColorSelector;
    /// <summary>
    /// Takes the field by ref so each public setter stays one line. The whole set is resent because
    /// SetAppearanceColors takes all fifteen colors. With no appearance the color is only stored.
    /// </summary>
    private void setColor(ref Color thisColor, Color color)
    {
        thisColor = color;
        if (appearance != null)
        {
            appearance.SetAppearanceColors(
                skinColor,
                eyesColor,
                scleraColor,
                hairColor,
                lipsColor,
                scarsColor,
                cloth1Color,
                cloth2Color,
                cloth3Color,
                leather1Color,
                leather2Color,
                leather3Color,
                metal1Color,
                metal2Color,
                metal3Color
                );
        }
    }
    /// <summary>
    /// Each setter updates one stored color and refreshes the appearance.
    /// </summary>
    public void setSkinColor(Color skinColor)
    {
        setColor(ref this.skinColor, skinColor);
    }

    public void setEyesColor(Color eyesColor)
    {
        setColor(ref this.eyesColor, eyesColor);
    }

    public void setScleraColor(Color scleraColor)
    {
        setColor(ref this.scleraColor, scleraColor);
    }

    public void setHairColor(Color hairColor)
    {
        setColor(ref this.hairColor, hairColor);
    }

    public void setLipsColor(Color lipsColor)
    {
        setColor(ref this.lipsColor, lipsColor);
    }

    public void setScarsColor(Color scarsColor)
    {
        setColor(ref this.scarsColor, scarsColor);
    }

    public void setCloth1Color(Color cloth1Color)
    {
        setColor(ref this.cloth1Color, cloth1Color);
    }

    public void setCloth2Color(Color cloth2Color)
    {
        setColor(ref this.cloth2Color, cloth2Color);
    }

    public void setCloth3Color(Color cloth3Color)
    {
        setColor(ref this.cloth3Color, cloth3Color);
    }

    public void setLeather1Color(Color leather1Color)
    {
        setColor(ref this.leather1Color, leather1Color);
    }

    public void setLeather2Color(Color leather2Color)
    {
        setColor(ref this.leather2Color, leather2Color);
    }

    public void setLeather3Color(Color leather3Color)
    {
        setColor(ref this.leather3Color, leather3Color);
    }

    public void setMetal1Color(Color metal1Color)
    {
        setColor(ref this.metal1Color, metal1Color);
    }

    public void setMetal2Color(Color metal2Color)
    {
        setColor(ref this.metal2Color, metal2Color);
    }

    public void setMetal3Color(Color metal3Color)
    {
        setColor(ref this.metal3Color, metal3Color);
    }

    // Start is called before the first frame update
    void Start()
    {
        // These must be copied before the loop below, which seeds each selector from them.
        hairColor = appearance.hairColor;
        skinColor = appearance.skinColor;
        eyesColor = appearance.eyesColor;
        scleraColor = appearance.scleraColor;
        lipsColor = appearance.lipsColor;
        scarsColor = appearance.scarsColor;
        cloth1Color = appearance.cloth1Color;
        cloth2Color = appearance.cloth2Color;
        cloth3Color = appearance.cloth3Color;
        leather1Color = appearance.leather1Color;
        leather2Color = appearance.leather2Color;
        leather3Color = appearance.leather3Color;
        metal1Color = appearance.metal1Color;
        metal2Color = appearance.metal2Color;
        metal3Color = appearance.metal3Color;

        colorManagers.Add(skinColorSelector);
        colorManagers.Add(eyesColorSelector);
        colorManagers.Add(scleraColorSelector);
        colorManagers.Add(hairColorSelector);
        colorManagers.Add(lipsColorSelector);
        colorManagers.Add(scarsColorSelector);
        colorManagers.Add(cloth1ColorSelector);
        colorManagers.Add(cloth2ColorSelector);
        colorManagers.Add(cloth3ColorSelector);
        colorManagers.Add(leather1ColorSelector);
        colorManagers.Add(leather2ColorSelector);
        colorManagers.Add(leather3ColorSelector);
        colorManagers.Add(metal1ColorSelector);
        colorManagers.Add(metal2ColorSelector);
        colorManagers.Add(metal3ColorSelector);
        foreach (PartColorSelectorManager manager in colorManagers)
        {
            manager.onSelected.AddListener(onPartColorSelectorClicked);
            // Seeds the swatch so it shows the stored color before any click.
            manager.currentColor = getColorFromPartColor(manager);
        }

        if (colorManagers != null && colorManagers.Count > 0)
        {
            selectedManager = colorManagers[0];
            // Selecting the first selector also loads its color into the picker.
            onPartColorSelectorClicked(selectedManager);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Ignored when nothing is selected. Only updates the selector's swatch and raises its
    /// onColorUpdate; it does not write the stored colors itself.
    /// </summary>
    public void onColorChanged(Color color)
    {
        if (selectedManager != null)
        {
            selectedManager.currentColor = color;
            selectedManager.onColorUpdate.Invoke(color);
        }
    }

    /// <summary>
    /// Clears every flag and sets only the match. A selector that is not in the list leaves all
    /// deselected, and selectedManager and the picker unchanged.
    /// </summary>
    public void onPartColorSelectorClicked(PartColorSelectorManager manager)
    {
        foreach (PartColorSelectorManager aManager in colorManagers)
        {
            aManager.isSelected = false;
            if (aManager == manager)
            {
                aManager.isSelected = true;
                selectedManager = aManager;
                colorPicker.SetColor(getColorFromPartColor(selectedManager));
            }
        }
    }

    /// <summary>
    /// Matching is by object identity, in a fixed order where the first match wins. An unknown
    /// selector yields black.
    /// </summary>
    private Color getColorFromPartColor(PartColorSelectorManager manager)
    {
        if (manager == skinColorSelector)
        {
            return skinColor;
        } else if (manager == eyesColorSelector)
        {
            return eyesColor;
        }
        else if (manager == scleraColorSelector)
        {
            return scleraColor;
        }
        else if (manager == hairColorSelector)
        {
            return hairColor;
        }
        else if (manager == lipsColorSelector)
        {
            return lipsColor;
        }
        else if (manager == scarsColorSelector)
        {
            return scarsColor;
        }
        else if (manager == cloth1ColorSelector)
        {
            return cloth1Color;
        }
        else if (manager == cloth2ColorSelector)
        {
            return cloth2Color;
        }
        else if (manager == cloth3ColorSelector)
        {
            return cloth3Color;
        }
        else if (manager == leather1ColorSelector)
        {
            return leather1Color;
        }
        else if (manager == leather2ColorSelector)
        {
            return leather2Color;
        }
        else if (manager == leather3ColorSelector)
        {
            return leather3Color;
        }
        else if (manager == metal1ColorSelector)
        {
            return metal1Color;
        }
        else if (manager == metal2ColorSelector)
        {
            return metal2Color;
        }
        else if (manager == metal3ColorSelector)
        {
            return metal3Color;
        }
        return Color.black;
    }
}
