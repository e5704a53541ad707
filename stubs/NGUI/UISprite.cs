// Stand-in for NGUI 2.x's UISprite: holds the sprite name and fill amount, draws nothing.
using UnityEngine;

public class UISprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
    }

    [SerializeField] string mSpriteName = "";
    [SerializeField] float mFillAmount = 1f;

    public virtual Type type
    {
        get { return Type.Simple; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }

    // Would size the widget to its sprite's pixels; there are no pixels here.
    public void MakePixelPerfect()
    {
    }
}
