// Small working replacement for the asset-store colour picker: it holds a colour, shows it as hex in
// its input field, takes a hex colour typed there, and raises onColorChange when its colour changes.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FlexibleColorPicker : MonoBehaviour
{
    [Serializable]
    public class ColorUpdateEvent : UnityEvent<Color> { }

    public InputField hexInput;
    public ColorUpdateEvent onColorChange;
    [SerializeField] private Color color = Color.white;
    private bool updatingField;

    public void SetColor(Color newColor)
    {
        if (newColor == color) return;
        color = newColor;
        ShowHex();
        onColorChange.Invoke(color);
    }

    private void Start()
    {
        ShowHex();
        if (hexInput != null) hexInput.onValueChanged.AddListener(TypeHex);
    }

    private void ShowHex()
    {
        if (hexInput == null) return;
        updatingField = true;
        hexInput.text = ColorUtility.ToHtmlStringRGB(color);
        updatingField = false;
    }

    private void TypeHex(string hex)
    {
        string h = hex.TrimStart('#');
        if (updatingField || h.Length != 6 || !int.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int rgb)) return;
        SetColor(new Color(((rgb >> 16) & 255) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f, color.a));
    }
}
