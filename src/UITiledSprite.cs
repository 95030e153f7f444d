using UnityEngine;

/// <summary>
/// NGUI tiled sprite.
/// </summary>

[ExecuteInEditMode]
public class UITiledSprite : UISlicedSprite
{
	/// <summary>
	/// Only the reported sprite type differs from the sliced base class.
	/// </summary>
	public override UISprite.Type type { get { return UISprite.Type.Tiled; } }
}
