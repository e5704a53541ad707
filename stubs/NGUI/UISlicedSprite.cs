// Stand-in for NGUI 2.x's UISlicedSprite (the base of the game's own UITiledSprite): a sprite of the Sliced type.
public class UISlicedSprite : UISprite
{
    public override Type type
    {
        get { return Type.Sliced; }
    }
}
