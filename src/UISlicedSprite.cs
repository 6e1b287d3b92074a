/*
 * Sprite that always reports the Sliced type, whatever else is configured.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UISlicedSprite : UISprite {
	public override Type type { get { return Type.Sliced; } }
}
