/*
 * Shows a modal popup that offers a powerup in one of two ways. Offer sells it for crystals.
 * OfferAnotherChance gives it after a loss, taking the unit from stock, from a purchase or from a
 * reward ad. Both offer methods fill the texts, pick the buttons, pause the board and register
 * OnCancelPressed with the back button, and activating the object starts the enter animation
 * through OnEnable. Every exit goes through Close or CloseWithCallback, and AnotherChance decides
 * how OnBuyPressed and OnAdFinished grant the powerup.
 */
using System.Collections;
using Solmevio.Trigger;
using Solmevio.AdSystem;
using UnityEngine;

namespace Pooks
{
	public class AcquirePowerups : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_pBackgroundLocker;
		[SerializeField]
		private tk2dTextMesh m_pTitleTextMesh;
		[SerializeField]
		private tk2dTextMesh m_pDescriptionTextMesh;
		[SerializeField]
		private SpriteRenderer m_pLogoSpriteRenderer;
		[SerializeField] 
		private tk2dTextMesh m_pInitialQuantityTextMesh;
		[SerializeField]
		private Price m_pPrice;
		[SerializeField]
		private Button m_pExecuteBt;
		[SerializeField]
		private Button m_pWatchAdBt;
		[SerializeField]
		private Fade m_fFade;


		[SerializeField]
		private Anima.AnimParameters m_pEnterScaleParameters = new Anima.AnimParameters (0.25f, EaseType.BackOut);

		public Powerup PowerupToAcquire { get; set; }

		protected bool AnotherChance { get; set; }

		protected virtual void OnEnable()
		{
			StartCoroutine (StartAnimation ());
		}

		protected virtual void OnDisable()
		{
			StopAllCoroutines ();
		}

		public virtual void Offer(Powerup powerup, int quantity, int crystalPrice)
		{
			AnotherChance = false;

			// Activating before filling the fields starts StartAnimation through OnEnable; if the
			// object was already active, no new enter animation runs.
			gameObject.SetActive (true);
			PowerupToAcquire = powerup;

			m_pTitleTextMesh.text = PowerupToAcquire.Name;
			m_pDescriptionTextMesh.text = PowerupToAcquire.Description;
			m_pLogoSpriteRenderer.sprite = PowerupToAcquire.SpriteRenderer.sprite;

            m_pWatchAdBt.gameObject.SetActive( false );

            m_pExecuteBt.gameObject.SetActive( true );
			tk2dTextMesh buttonText = m_pExecuteBt.GetComponentInChildren<tk2dTextMesh>();
			buttonText.text = StringTable.GetText("PURCHASE");

			m_pPrice.gameObject.SetActive( true );
			m_pPrice.Value = crystalPrice;
			// A quantity of 3 shows "+3".
			m_pInitialQuantityTextMesh.text = "+" + quantity.ToString();

			m_pBackgroundLocker.SetActive (true);

			// Pause game board when this powerup pops out
			GameBoard.Instance.GameScreen.PauseGame ();

            Singleton<RenrenorBackButton>.Instance.AddCallback( OnCancelPressed ); // Ativa o BackButton quando esse popup for mostrado
		}

		public virtual void OfferAnotherChance(Powerup pPowerup, string loseReason)
		{
			AnotherChance = true;

			gameObject.SetActive(true);
			PowerupToAcquire = pPowerup;

			m_pTitleTextMesh.text = StringTable.GetText(loseReason + "_TITLE");
			m_pDescriptionTextMesh.text = PowerupToAcquire.Description;
			m_pLogoSpriteRenderer.sprite = PowerupToAcquire.SpriteRenderer.sprite;
			m_pInitialQuantityTextMesh.text = "1";
			m_pPrice.gameObject.SetActive(false);

            // The price button is shown when the player already owns the powerup, when there is no
            // ad system, or when no reward ad is ready; the ad button is shown only when stock is
            // zero and a reward ad is available.
            if( pPowerup.Quantity.Value > 0 || RenrenorAdSystemInvoker.Ads == null || RenrenorAdSystemInvoker.Ads.AreAdsAvailable( "Reward" ) == false )
            {
                // Change buttons
                ShowPriceButton();
            }
            else // caso contrário, mostra o watch ad
            {
                // Change buttons
                m_pWatchAdBt.gameObject.SetActive( true );
                m_pExecuteBt.gameObject.SetActive( false );
            }

			m_pBackgroundLocker.SetActive(true);

			// Pause game board when this powerup pops out
			GameBoard.Instance.GameScreen.PauseGame ();

            Singleton<RenrenorBackButton>.Instance.AddCallback( OnCancelPressed ); // Ativa o BackButton quando esse popup for mostrado
		}

		private IEnumerator StartAnimation()
		{ 
			// The fade is started but not awaited, so it runs alongside the scale.
			StartCoroutine(m_fFade.FadeTo (0f, 1.0f, m_pEnterScaleParameters.Duration));

			// The button colliders stay off until the scale finishes, so no press lands
			// mid-animation.
			m_pExecuteBt.GetComponent<Collider>().enabled = false;
            m_pWatchAdBt.GetComponent<Collider>().enabled = false;

			// With a local scale of 1, this passes 1.2 to ScaleFrom.
			Vector3 vTarget = transform.localScale * 1.2f;
			yield return StartCoroutine (Auto.ScaleFrom (transform, vTarget,
				m_pEnterScaleParameters.Duration, m_pEnterScaleParameters.EaseType));

			m_pExecuteBt.GetComponent<Collider>().enabled = true;
            m_pWatchAdBt.GetComponent<Collider>().enabled = true;
		}

		private void OnBuyPressed()
		{
			// The price is read once here and reused for the analytics event.
			float currency = m_pPrice.Value;
			string screen = "Powerup";
			string sPowerupType = PowerupToAcquire.Type.ToString().toTitleCase();

			// In the another-chance path, an owned unit is used without buying; TryBuy is
			// attempted only when stock is zero.
			if( AnotherChance )
			{
				// In case the player has the powerup, it is not necessary to buy it
				if( PowerupToAcquire.Quantity.Value > 0 || m_pPrice.TryBuy( gameObject, "RefuseOffer" ) )
				{
					if( PowerupToAcquire.Quantity.Value <= 0 ) PowerupToAcquire.Quantity.Value++;	// the unit paid for is the one used
					// Activate is deferred: EndAnimation calls it after unpausing the board and
					// before deactivating the popup.
					CloseWithCallback( () =>
					{
						PowerupToAcquire.Activate();
					} );

					// ShowPriceButton zeroes the price when stock covered the unit, so using an
					// owned unit reports no crystals.
					if( currency > 0.0f )
					{
						PooksRenrenorTriggerManager.TriggerEvent( PooksAnalyticsEvents.OnCrystalsUsed, currency, screen, sPowerupType );
					}
				}
			}
			else
			{
				if( m_pPrice.TryBuy( gameObject, "Close" ) )
				{
					// A plain purchase adds the whole bulk: stock 0 with BulkQuantity 3 becomes 3,
					// before the activation that follows closing.
					PowerupToAcquire.Quantity.Value += PowerupToAcquire.BulkQuantity;

					CloseWithCallback( () => 
						{
							PowerupToAcquire.Activate();
						});
					// Unlike the another-chance path, this reports crystals even when the price is
					// zero.
					PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnCrystalsUsed, currency, screen, sPowerupType);
				}
			}
		}

        private void OnAdPressed()
        {
            // Without an ad system, the same unavailable message is shown and it switches to the
            // price button.
            if( RenrenorAdSystemInvoker.Ads != null )
            {
                // On FINISHED the message popup calls OnAdFinished by name. On an unavailable ad it
                // switches to the price button. On ABORTED it leaves the buttons unchanged.
                RenrenorAdSystemInvoker.Ads.ShowRewardAd( "Reward", ( eAdResult, pRewardInfo ) =>
                {
                    if( eAdResult == RenrenorAdSystem.AdResult.FINISHED )
                    {
                        Singleton<PopUpManager>.Instance.ShowMessagePopup( StringTable.GetText( "PURCHASE_SUCCESSFUL_TITLE" ), StringTable.GetText( "REWARD_AD_FINISHED" ), StringTable.GetText( "confirm" ), gameObject, "OnAdFinished" );
                    }
                    else if( eAdResult == RenrenorAdSystem.AdResult.ABORTED )
                    {
                        Singleton<PopUpManager>.Instance.ShowMessagePopup( StringTable.GetText( "PURCHASE_FAILED_TITLE" ), StringTable.GetText( "REWARD_AD_ABORTED" ), StringTable.GetText( "confirm" ) );
                    }
                    else
                    {
                        Singleton<PopUpManager>.Instance.ShowMessagePopup( StringTable.GetText( "PURCHASE_FAILED_TITLE" ), StringTable.GetText( "REWARD_AD_UNAVAILABLE" ), StringTable.GetText( "confirm" ), gameObject, "ShowPriceButton" );
                    }
                } );
            }
            else // caso contrário, mostra a mensagem de indisponibilidade e mostra os preços
            {
                Singleton<PopUpManager>.Instance.ShowMessagePopup( StringTable.GetText( "PURCHASE_FAILED_TITLE" ), StringTable.GetText( "REWARD_AD_UNAVAILABLE" ), StringTable.GetText( "confirm" ), gameObject, "ShowPriceButton" );
            }
        }

        private void ShowPriceButton()
        {
            m_pWatchAdBt.gameObject.SetActive( false );
            m_pExecuteBt.gameObject.SetActive( true );

            tk2dTextMesh buttonText = m_pExecuteBt.GetComponentInChildren<tk2dTextMesh>();
            // The execute button reads USE here, not PURCHASE as in Offer.
            buttonText.text = StringTable.GetText( "USE" );

            if( PowerupToAcquire.Quantity.Value <= 0 )
            {
                // Price for one unit, rounded up: PriceValue 10 with BulkQuantity 3 gives 10/3 =
                // 3.33, so 4; the float cast keeps the division from truncating.
                int iQuantityPrice = Mathf.CeilToInt( (float)PowerupToAcquire.PriceValue / PowerupToAcquire.BulkQuantity );
                m_pPrice.gameObject.SetActive( true );
                m_pPrice.Value = iQuantityPrice;
            }
            else
            {
                // Stock covers the unit, so the price is hidden and zeroed.
                m_pPrice.gameObject.SetActive( false );
                m_pPrice.Value = 0;
            }
        }

        private void OnAdFinished()
        {
            // Only another chance grants the powerup here, and unlike the buy path it activates at
            // once, before the close animation.
            if( AnotherChance )
            {
                PowerupToAcquire.Quantity.Value++;	// the unit won by the ad is the one used
                PowerupToAcquire.Activate();
            }

            Close();
        }

		private void OnCancelPressed()
		{
			RefuseOffer();
		}

		private void RefuseOffer()
		{
			// Refusing fires AcquisitionPowerupRefused, then closes with no callback.
			PooksRenrenorTriggerManager.TriggerEvent( PooksGameEvents.AcquisitionPowerupRefused );

			Close();
		}

		public virtual void CloseWithCallback(System.Action OnCloseAcquirePowerup)
		{
            // The back-button callback is removed first so Back cannot refuse again while the
            // close animation plays.
            Singleton<RenrenorBackButton>.Instance.RemoveCallback( OnCancelPressed );

			StartCoroutine( EndAnimation( OnCloseAcquirePowerup ) );
		}

		public virtual void Close()
		{
            Singleton<RenrenorBackButton>.Instance.RemoveCallback( OnCancelPressed );

			StartCoroutine( EndAnimation(null) );
		}

		private IEnumerator EndAnimation( System.Action OnCloseAcquirePowerup )
		{		
			StartCoroutine(m_fFade.FadeTo (1, 0,m_pEnterScaleParameters.Duration));

			m_pExecuteBt.GetComponent<Collider>().enabled = false;
            m_pWatchAdBt.GetComponent<Collider>().enabled = false;

			// The popup grows to 1.2 times its scale and then snaps back, so the next enter
			// animation starts from the original scale.
			Vector3 vStart = transform.localScale;
			Vector3 vTarget = vStart * 1.2f;
			yield return StartCoroutine (Auto.ScaleTo (transform, vTarget, m_pEnterScaleParameters.Duration, m_pEnterScaleParameters.EaseType));

			transform.localScale = vStart;
			
			m_pExecuteBt.GetComponent<Collider>().enabled = true;
            m_pWatchAdBt.GetComponent<Collider>().enabled = true;

			// The fields are blanked and the price zeroed so that a later offer starts empty.
			m_pTitleTextMesh.text = string.Empty;
			m_pDescriptionTextMesh.text = string.Empty;
			m_pLogoSpriteRenderer.sprite = null;
			m_pInitialQuantityTextMesh.text = string.Empty;
			m_pPrice.Value = 0;

			m_pBackgroundLocker.SetActive (false);

			// Unpause game board when this powerup leaves
			GameBoard.Instance.GameScreen.UnpauseGame ();

			// The callback runs after UnpauseGame, so an activated powerup acts on an unpaused
			// board.
			if (OnCloseAcquirePowerup != null)
			{
				OnCloseAcquirePowerup ();
			}

			// Deactivating last also ends this coroutine and, through OnDisable, any others still
			// running.
			gameObject.SetActive(false);
		}
	}
}
