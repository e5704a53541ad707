using UnityEngine;

/// <summary>
/// Tiled sprite inherits from sliced sprite.
/// </summary>

[ExecuteInEditMode]
public class UITiledSprite : UISlicedSprite
{
	/// <summary>
	/// Only the reported type differs; all drawing comes from the sliced sprite.
	/// </summary>
	public override Type type { get { return Type.Tiled; } }
}
