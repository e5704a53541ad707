// Stand-in for NGUI 2.x's UIFont: has no glyphs; the printed size of a text comes from its length, in units
// of the line height (callers multiply by the label's scale, i.e. its font size).
using System.Text.RegularExpressions;
using UnityEngine;

public class UIFont : MonoBehaviour
{
    public enum SymbolStyle
    {
        None,
    }

    // Width of one character, in line heights.
    const float CharWidth = 0.5f;

    static readonly Regex ColorCode = new Regex(@"\[[0-9a-fA-F]{6}\]|\[-\]");

    // x = the longest line's width, y = the number of lines; with encoding, [rrggbb] and [-] colour codes
    // take no room.
    public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
    {
        if (string.IsNullOrEmpty(text))
            return Vector2.zero;
        if (encoding)
            text = ColorCode.Replace(text, "");
        string[] lines = text.Split('\n');
        int longest = 0;
        foreach (string line in lines)
            longest = Mathf.Max(longest, line.Length);
        return new Vector2(longest * CharWidth, lines.Length);
    }
}
