/*
 * Sprite that always reports the Filled type regardless of settings.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIFilledSprite : UISprite {
	public override Type type { get { return Type.Filled; } }
}
