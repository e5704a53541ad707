using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks sprites from a Resources folder ("Atlas/Gems" holds "Gem_3", "Cell_9" ...). Each sprite is
/// loaded once and kept; a missing one is remembered as null, so the renderer is left blank.
/// </summary>
public class DefaultSpritePicker : SpritePicker
{
    private string mAtlasPath;
    private Dictionary<string, Sprite> mSprites = new Dictionary<string, Sprite>();

    public DefaultSpritePicker(string atlasPath)
    {
        mAtlasPath = atlasPath;
    }

    public override void SetSpriteByName(string spriteName, SpriteRenderer renderer)
    {
        if (renderer == null || string.IsNullOrEmpty(spriteName))
        {
            return;
        }

        Sprite sprite;
        if (!mSprites.TryGetValue(spriteName, out sprite))
        {
            sprite = Resources.Load<Sprite>(mAtlasPath + "/" + spriteName);
            if (sprite == null)
            {
                Debug.LogWarning("Sprite not found: " + mAtlasPath + "/" + spriteName);
            }
            mSprites[spriteName] = sprite;
        }

        renderer.sprite = sprite;
    }
}
