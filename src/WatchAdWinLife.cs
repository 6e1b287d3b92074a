/*
 * Rewards one life for watching a reward ad. OnWatchAd shows a popup instead when energy is full
 * or no ad system exists, and otherwise shows the ad. On success GiveLife adds one energy, saves,
 * and checks that energy actually rose before reporting success with a popup and an analytics
 * event.
 */
using UnityEngine;
using UnityEngine.UI;
using Solmevio.AdSystem;
using Solmevio.AdSystem.Config;

public class WatchAdWinLife : MonoBehaviour {

	[SerializeField]
	private tk2dTextMesh m_labelRewardValue;
	[SerializeField]
	private GameObject[] m_lGameObjects;
	[SerializeField]
	private float m_fMinDistanceBetweenObjects = 150;

	protected virtual void OnEnable()
	{
		if (m_labelRewardValue != null)
			m_labelRewardValue.text = 1.ToString();
	}

	void OnWatchAd()
	{
		if (PlayerStatus.Instance.IsEnergyFull())
		{
			PopUpManager.Instance.ShowMessagePopup( StringTable.GetText("PURCHASE_FAILED_TITLE"), StringTable.GetText("FULL_ENERGY"), StringTable.GetText("confirm") );
		}
		else if (RenrenorAdSystemInvoker.Ads != null)
		{
			RenrenorAdSystemInvoker.Ads.ShowRewardAd("Reward", ((RenrenorAdSystem.AdResult eAdResult, RewardInfo pRewardInfo) =>
			{ 
				if (RenrenorAdSystemInvoker.IsAdSuccessedAndShowFeedback(eAdResult))
				{
					GiveLife();
				}
			}));
		}
		else
		{
			PopUpManager.Instance.ShowMessagePopup( StringTable.GetText("PURCHASE_FAILED_TITLE"), StringTable.GetText("REWARD_AD_UNAVAILABLE"), StringTable.GetText("confirm") );
		}
	}

	void GiveLife()
	{
		int lifesBefore = PlayerStatus.Instance.GetEnergy();

		const int iLifes = 1;
		PlayerStatus.Instance.AddEnergy(iLifes);
		PlayerStatus.Instance.Save();

		// Compares before and after, so when an energy cap blocks the addition the failure popup
		// is shown.
		bool bWin = (lifesBefore < PlayerStatus.Instance.GetEnergy());
		if (bWin)
		{
			// Always true with one life, which selects the singular reward name.
			bool bIsSingular = (iLifes <= 1);
			string rewardName = DailyRewardExtensions.GetRewardNameLocalized(DailyRewardType.LIFE, bIsSingular);
			string msg = StringTable.GetText("REWARD_MESSAGE");
			msg = msg.Replace("<reward_description>", rewardName);

			PopUpManager.Instance.ShowMessagePopup( StringTable.GetText("PURCHASE_SUCCESSFUL_TITLE"), msg, StringTable.GetText("confirm") );

			PooksRenrenorTriggerManager.TriggerEvent( PooksAnalyticsEvents.OnResourceObtained, new object[] { "Energy", iLifes, "RewardAd" } );
		}
		else
		{
			PopUpManager.Instance.ShowMessagePopup( StringTable.GetText("PURCHASE_FAILED_TITLE"), StringTable.GetText("REQUEST_UNSUCCESSFUL"), StringTable.GetText("confirm") );
		}
	}
}
