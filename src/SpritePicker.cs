using UnityEngine;

/// <summary>
/// Finds a sprite by name and puts it on a renderer; every cell, gem and effect view draws through
/// one, so the sprite source can be swapped in one place.
/// </summary>
public abstract class SpritePicker
{
    public abstract void SetSpriteByName(string spriteName, SpriteRenderer renderer);
}
