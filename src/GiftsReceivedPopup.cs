/*
 * Popup that shows pending gifts one at a time, draining the purchased list before the received
 * list, and grants each gift when the player advances. Show stores both lists, starts the
 * NextAnimation coroutine and moves the mascot off-screen. The coroutine fills the labels and
 * sprite for a gift, plays the show animation and particles, then waits for NextGift. After that
 * it consumes the gift and saves the player. When both lists are empty, ClosePopup unregisters the
 * wake listener, closes the popup and returns the mascot unless a tutorial is running. A tutorial
 * popup waking up also closes this popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio.NGUI;
using Solmevio.Trigger;
using Solmevio.Patterns;
using Pooks;
using Gartetec;

public class GiftsReceivedPopup : GameBasePopup 
{
	[Header("GiftsReceivedPopup")]
	[SerializeField]
	private UILabel					m_pWindowTitleLabel = null;
	[SerializeField]
	private UILabel					m_pTitleLabel = null;
	[SerializeField]
	private UILabel					m_pDescriptionLabel = null;
	[SerializeField]
	private UI2DSprite				m_pItemSprite = null;
	[SerializeField]
	private ParticleSystem			m_particleFX = null;
	
	[SerializeField]
	private UILabel					m_pButtonNextLabel = null;
	[SerializeField]
	private UILabel					m_pButtonSkipLabel = null;

	
	/// <summary>
	/// Show keeps the caller's list objects, so removing gifts here also empties the caller's
	/// lists.
	/// </summary>
	private List<GiftData>			m_lPurchasedGifts;
	private List<GiftData>			m_lReceivedGifts;

	/// <summary>
	/// Set by NextGift and reset after each gift is acknowledged.
	/// </summary>
	private bool					m_bNextGift = false;

	public void Show( List<GiftData> lPurchased, List<GiftData> lReceived, bool bConsumeInstantly = false )
	{
		// Registered on every Show and removed in ClosePopup.
		RenrenorTriggerManager.AddEvent( NGUI_EVENT.ON_POPUP_AFTER_WAKE, OnPopupAfterWake );

		m_lPurchasedGifts = lPurchased;
		m_lReceivedGifts = lReceived;
		
		if( m_lPurchasedGifts == null )
		{
			m_lPurchasedGifts = new List<GiftData>();
		}
		if( m_lReceivedGifts == null )
		{
			m_lReceivedGifts = new List<GiftData>();
		}

		// Grants every gift up front. The later per-gift ConsumeGift calls then return early
		// because each gift already reports IsConsumed.
		if( bConsumeInstantly )
		{
			ConsumeAllGifts();
		}

		m_pButtonNextLabel.text = StringTable.GetText( "GIFTS_RECEIVED_GET" );

		Open();
		StartCoroutine( NextAnimation() );

		Singleton<MageMascot>.Instance.AddLastPosition(Singleton<MageMascot>.Instance.CurrentPosition);
		Singleton<MageMascot>.Instance.MoveTo(MageMascot.MascotPositionEnum.OutOfScreenTR, 1, iTween.EaseType.easeOutBack);

		GetComponent<UIPanel>().SetColorAlpha(1);
	}

	private void OnPopupAfterWake( RenrenorTriggerEvent pEvent )
	{
		if( pEvent.HasParam<UIPopup>(0) )
		{
			UIPopup pPopup = pEvent.GetParam<UIPopup>(0);
			// Any tutorial popup waking while this popup is showing closes it at once.
			if( pPopup is TutorialPopup )
			{
				ClosePopup();
			}
		}
	}

	private IEnumerator NextAnimation()
	{
		SoundManager.PlayPowerupUnlocked();

		while( m_lPurchasedGifts.Count > 0 
		   || m_lReceivedGifts.Count > 0 )
		{
			GiftData pGift = GetNextGift();
			if( pGift != null )
			{
				InitializeInfo( pGift );
				DoShowAnimation();
				m_particleFX.Play();

				// Polls the flag once per frame; the gift stays on screen until NextGift is
				// called.
				while( !m_bNextGift )
				{
					yield return 1;
				}

				m_bNextGift = false;

				// Each gift is granted and saved right after the player advances, so gifts already
				// shown stay saved if the sequence is interrupted.
				ConsumeGift( pGift );

				PlayerStatus.Instance.Save();
			}
		}

		ClosePopup();
	}

	
	private void InitializeInfo( GiftData pGift )
	{
		ITEM_TYPE pType = pGift.GetRewardType();
		string sName = string.Empty;

		// Crystals and coins share the crystal name and crystal sprite.
		if( pType == ITEM_TYPE.pooks_crystal 
		 || pType == ITEM_TYPE.Coin )
		{
			sName = StringTable.GetText( "GIFT_DESCRIPTION", "<gift_amount>", pGift.GetRewardQuantity(), "<gift_name>", StringTable.GetText("pooks_crystal") );
			m_pItemSprite.sprite2D = SpriteResources.GetSprite( "Daily_Crystal" );
		}
		else if( pType == ITEM_TYPE.pooks_energy
		      || pType == ITEM_TYPE.Energy )
		{
			switch( pGift.GetRewardName() )
			{
			case "UnlimitedLifes":
			{
				string sLabel = StringTable.GetText("UNLIMITED_LIVES");
				string sDays = StringTable.GetText("LIFESHOP_FOREVER");
				sName = sLabel + " (" +  sDays + ")";	
				break;
			}
			case "UnlimitedLifesTrial":
			{
				string sLabel = StringTable.GetText("UNLIMITED_LIVES");
				// The quantity is read as seconds and shown as days. For example, 172800 gives "2"
				// and 129600 gives "1.5".
				string sDays = System.TimeSpan.FromSeconds(pGift.GetRewardQuantity()).TotalDays.ToString();
				
				sDays = StringTable.GetText("LIFESHOP_DAYS", "<days>", sDays);
				sName = sLabel + "\n(" +  sDays + ")";	
				break;
			}
			default:
				sName = StringTable.GetText( "GIFT_DESCRIPTION", "<gift_amount>", pGift.GetRewardQuantity(), "<gift_name>", StringTable.GetText("pooks_energy") );
				break;
			}
			
			m_pItemSprite.sprite2D = SpriteResources.GetSprite( "Daily_Life" );
		}
		else if( pType == ITEM_TYPE.EnergyRefill )
		{
			sName = StringTable.GetText( "STORE_ENERGY_PACK_NAME" );
			
			m_pItemSprite.sprite2D = SpriteResources.GetSprite( "Daily_Life" );
		}
		else if( pType == ITEM_TYPE.PowerUp )
		{
			Pooks.PowerupType pPowerup = Pooks.PowerupType.None;
			// If the name does not parse, an error is logged and the value stays None. The title
			// is then left empty and the sprite keeps whatever the previous gift set.
			try
			{
				pPowerup = (Pooks.PowerupType)System.Enum.Parse( typeof(Pooks.PowerupType), pGift.GetRewardName() );
			}
			catch
			{
				UnityEngine.Debug.LogErrorFormat("powerup type [{0}] not found", pGift.GetRewardName() );
			}

			if( pPowerup != Pooks.PowerupType.None )
			{
				// The string-table key depends on enum order: values before TimeBonus use
				// "<Name>_name", and values after it use "PVP_SP_<Name>_NAME".
				if( pPowerup < Pooks.PowerupType.TimeBonus )
				{
					sName = pPowerup.ToString()+"_name";
				}
				else if( pPowerup > Pooks.PowerupType.TimeBonus )
				{
					sName = "PVP_SP_"+pPowerup.ToString()+"_NAME";
				}
				sName = StringTable.GetText("GIFT_DESCRIPTION", "<gift_amount>", pGift.GetRewardQuantity(), "<gift_name>", StringTable.GetText( sName ) );
				m_pItemSprite.sprite2D = GameSpriteResources.GetSprite( pPowerup );
			}
		}
		
		
		// Origin 5, 4 and 3 pick the PVP-lose, PVP-win and purchased titles; any other origin
		// shows the received title.
		if( pGift.GetOrigin() == 5 )
		{
			m_pWindowTitleLabel.text = StringTable.GetText( "PVP_REWARD_LOSE" );
		}
		else if( pGift.GetOrigin() == 4 )
		{
			m_pWindowTitleLabel.text = StringTable.GetText( "PVP_REWARD_WIN" );
		}
		else if( pGift.GetOrigin() == 3 )
		{
			m_pWindowTitleLabel.text = StringTable.GetText( "GIFTS_PURCHASED" );
		}
		else
		{
			m_pWindowTitleLabel.text = StringTable.GetText( "GIFTS_RECEIVED" );
		}
		m_pTitleLabel.text = sName;
	}

	private GiftData GetNextGift()
	{
		GiftData pGift = null;

		// Purchased gifts always come first; the received list is used only once the purchased
		// list is empty.
		List<GiftData> pList = (m_lPurchasedGifts.Count > 0 ? m_lPurchasedGifts : m_lReceivedGifts);
		if( pList.Count > 0 )
		{
			pGift = pList[0];

			pList.RemoveAt( 0 );
		}

		return pGift;
	}

	private void ConsumeGift( GiftData pGift )
	{
		// Makes consumption repeatable without harm: a gift already consumed is not rewarded
		// twice.
		if( pGift.IsConsumed() ) 
		{
			return;
		}
		
		// The reward is given before the gift is marked consumed and reported to PlayerDataManager
		// by its id.
		SingletonClass<PlayerDataManager>.GetInstance().GiveReward( pGift );
		
		pGift.Consume();
		SingletonClass<PlayerDataManager>.Instance.ConsumeGift( pGift.GetGiftId() );
	}

	private void ConsumeAllGifts()
	{
		for( int i = 0; i < m_lPurchasedGifts.Count; i++ )
		{
			ConsumeGift( m_lPurchasedGifts[i] );
		}
		
		for( int i = 0; i < m_lReceivedGifts.Count; i++ )
		{
			ConsumeGift( m_lReceivedGifts[i] );
		}
	}

	public void NextGift()
	{
		// If this is called while no gift is waiting, the flag stays set and the next gift skips
		// its wait.
		m_bNextGift = true;
	}
	
	//BUTTON
	protected void ClosePopup()
	{
		RenrenorTriggerManager.RemoveEvent( NGUI_EVENT.ON_POPUP_AFTER_WAKE, OnPopupAfterWake );
		Close();
		// During a tutorial the mascot is left where it is.
		if(!Tutorial.IsRunning())
		{
			Singleton<MageMascot>.Instance.ReturnToLastPosition(1, iTween.EaseType.easeOutBack);
		}
	}

}
