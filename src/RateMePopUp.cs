/*
 * A rate-the-game popup with Later and OK choices that also moves the mascot beside it and back
 * again. OK records that the player rated and opens the store URL. Later records the current
 * server time in ticks.
 */
using Solmevio.Patterns;
using UnityEngine;

public class RateMePopUp : PopUp
{
	public void Init(GameObject buttonCallbackTarget, string choseLaterMethod, string choseOkMethod)
	{
		Init(StringTable.GetText("RATE_POPUP_TITLE"), StringTable.GetText("RATE_POPUP_DESCRIPTION"), StringTable.GetText("RATE_POPUP_OPTION_1"), StringTable.GetText("RATE_POPUP_OPTION_2"), buttonCallbackTarget, "ChoseLater", "ChoseOk");
		// Saves the mascot's current position first so ReturnMageMascot can move it back after
		// either choice.
		Singleton<MageMascot>.Instance.AddLastPosition(Singleton<MageMascot>.Instance.CurrentPosition);
		Singleton<MageMascot>.Instance.SetRenderingOrder(2);
		Singleton<MageMascot>.Instance.MoveTo(MageMascot.MascotPositionEnum.RateMePopUp, 1f, iTween.EaseType.easeInOutBack);
	}

	private void ChoseOk()
	{
		ReturnMageMascot();
        PlayerPrefsX.SetBool("PlayerRatedGame", true);
		string storeUrl = SingletonClass<GameManager>.GetInstance().GameDefs.GetStoreUrl();
		Application.OpenURL(storeUrl);
	}

	private void ChoseLater()
	{
		ReturnMageMascot();

        PlayerPrefsX.SetLong("AskForRateLastTime", RenrenorTimerUtility.GetServerTimeDate().Ticks);
	}

	private void ReturnMageMascot()
	{
		Singleton<MageMascot>.Instance.ReturnToLastPosition(1f, iTween.EaseType.easeInOutBack);
	}
}
