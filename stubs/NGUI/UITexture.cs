// Stand-in for NGUI 2.x's UITexture: holds the texture it would show (none until game code sets one).
using UnityEngine;

public class UITexture : UIWidget
{
    Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }
}
