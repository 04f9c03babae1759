/*
 * Holds one shared colour value and converts colours to and from hex text. ColorToString writes
 * RRGGBBAA, and StringToColor reads the four lengths named in its exception.
 */
using UnityEngine;

public static class CommonColorBuffer
{

    public static Color value = Color.white;

    /// <summary>
    /// Each channel becomes two uppercase hex digits, so (255, 0, 170, 255) gives "FF00AAFF".
    /// </summary>
    public static string ColorToString(Color32 color)
    {
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + color.a.ToString("X2");
    }

    public static Color32 StringToColor(string colorString)
    {
        // Text that is not hex throws here, before any length is checked.
        var argbValue = System.Int32.Parse(colorString, System.Globalization.NumberStyles.HexNumber);

        if (colorString.Length == 8)
        {
            return new Color32((byte)((argbValue >> 24) & 0xFF), (byte)((argbValue >> 16) & 0xFF), (byte)((argbValue >> 8) & 0xFF), (byte)((argbValue >> 0) & 0xFF));
        }
        else if (colorString.Length == 6)
        {
            return new Color32((byte)((argbValue >> 16) & 0xFF), (byte)((argbValue >> 8) & 0xFF), (byte)((argbValue >> 0) & 0xFF), 255);
        }
        else if (colorString.Length == 4)
        {
            // The short forms repeat each digit, because multiplying a nibble by 0x11 turns A into
            // AA.
            return new Color32((byte)(((argbValue >> 12) & 0xF) * 0x11), (byte)(((argbValue >> 8) & 0xF) * 0x11), (byte)(((argbValue >> 4) & 0xF) * 0x11), (byte)(((argbValue >> 0) & 0xF) * 0x11));
        }
        else if (colorString.Length == 3)
        {
            // For example, "F0A" gives 0xF0A, which yields red 0xF*0x11 = 255, green 0 and blue
            // 0xA*0x11 = 170, with alpha fixed at 255.
            return new Color32((byte)(((argbValue >> 8) & 0xF) * 0x11), (byte)(((argbValue >> 4) & 0xF) * 0x11), (byte)(((argbValue >> 0) & 0xF) * 0x11), 255);
        }
        else
        {
            throw new System.FormatException("Support only RRGGBBAA, RRGGBB, RGBA, RGB formats");
        }
    }
}
