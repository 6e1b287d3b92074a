/*
 * Derives from the sliced sprite but always reports the Tiled type.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UITiledSprite : UISlicedSprite {
	public override Type type { get { return Type.Tiled; } }
 }
