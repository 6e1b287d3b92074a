/*
 * Draws the player's currency as a centred label while Left Control and M are both held; Start
 * switches its own object off.
 */
using UnityEngine;

public class DebugUtils : Singleton<DebugUtils> {
	public bool OnlyEnglishBuild;
	public bool endGameScreenDebugInfo;
	private bool drawCurrencyAmountLabel;

	void Start() {
		base.gameObject.SetActive(false);
	}

	void Update() {
		drawCurrencyAmountLabel = Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.M);		
	}

	void OnGUI() {
		if(drawCurrencyAmountLabel) {
			string tag = PlayerStatus.Instance.GetPlayerCurrency().ToString()+" dinheirinhos";
			GUIContent content = new GUIContent(tag);
			Vector2 size = GUI.skin.label.CalcSize(content);
			// Centred horizontally; the label's top sits half its height below screen centre.
			GUI.Label(new Rect(Screen.width / 2 - size.x / 2, Screen.height / 2 + size.y / 2, size.x, size.y), content);
		}
	}
}
