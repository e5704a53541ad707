// Stand-in for NGUI 2.x's UILabel: holds the text (what the screen says) and the font, draws nothing.
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] UIFont mFont;
    [SerializeField] string mText = "";

    public UIFont font
    {
        get { return mFont; }
    }

    public string text
    {
        get { return mText; }
    }
}
