/*
 * A crystal-currency shop popup. On enable it either fills its slots with store products of the
 * crystal item type, ordered by quantity, or shows an unavailable message when the web service is
 * not ready. It then plays a scale-and-fade entrance and pauses the game board. ClosePopUp
 * unregisters the back-button callback, plays the exit animation that ends by deactivating the
 * object, and fires a give-up event if no slot was clicked. m_delOnClose carries a deferred action
 * from the entrance to the exit, such as reopening a find-match popup that the shop hid.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Solmevio.NGUI;
using Solmevio.Trigger;
using Solmevio.Store;
using Solmevio.Utils;
using Pooks;
using Solmevio.Web;

public class ShopMenu : AutoReferenceMonoBehaviour 
{

	public const string POOKS_CURRENCY_ID = "pooks_crystal";
	public const string POOKS_ENERGY_ID = "pooks_energy";

	[SerializeField]
	protected ShopItem[] m_pShopItems;
	[SerializeField]
	protected GameObject m_pAvailableContainer;
	[SerializeField]
	protected GameObject m_pUnavailableContainer;
	[SerializeField]
	protected UIRenrenorToggledObjects m_toggleLoading;
	[SerializeField]
	protected tk2dTextMesh m_labelUnavailableMessage;
	[SerializeField]
	protected GameObject m_pDealInstance;
	[SerializeField]
	protected Vector3 dealLocalPosition;

	protected bool m_bSetupShopOnEnable = true;

	/// <summary>
	/// Reset to 0 every time the menu is disabled.
	/// </summary>
	public int LackingReward { get; set;}

	protected ShopItem[] m_pOrderedShopItems;

    /// <summary>
    /// Run once at the end of EndAnimation and then cleared; EnterAnimation sets it to reopen the
    /// find-match popup it closed.
    /// </summary>
    public Action m_delOnClose;

	protected virtual void Awake()
	{
		// Registered once per instance in Awake, so a language change rebuilds the item list
		// through SetupShop.
		PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnChangeLanguage, OnChangeLanguage);
	}

	private void OnChangeLanguage(RenrenorTriggerEvent pEvent)
	{
		SetupShop();
	}

	protected void OnEnable()
	{
		// When the service is not ready, the login-error text is shown instead of products;
		// StartRetry can fill the list later.
		if (GameWebService.GetInstance().IsReady() == true)
		{
			ShowItems(true);
			SetupShop();
		}
		else
		{
			ShowItems(false);
		}

		StartCoroutine(EnterAnimation());

        Singleton<RenrenorBackButton>.Instance.AddCallback(ClosePopUp);

		//Analytics
		PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.ShopOpen, this);
		TriggerAnalyticsEvent();

		// The current position is stored first so that ReturnToLastPosition in ClosePopUp can move
		// the mascot back.
		Singleton<MageMascot>.Instance.AddLastPosition(Singleton<MageMascot>.Instance.CurrentPosition);
		Singleton<MageMascot>.Instance.MoveTo(MageMascot.MascotPositionEnum.CrystalShop, 1f, iTween.EaseType.easeOutBack);
	}

	protected IEnumerator EnterAnimation()
	{
		Vector3 vStart = transform.localScale;
		Vector3 vTarget = vStart * 1.2f;
        // If a find-match popup is waiting for the shop, the shop stays at zero scale while that
        // popup closes, then is restored and keeps a close action that reopens it.
        var pUIFindMatch = UIPopupManager.GetPopup<UIFindMatch>(true);
        if (pUIFindMatch != null && pUIFindMatch.WaitingCloseShop())
        {
            transform.localScale = Vector3.zero;

            pUIFindMatch.Close();
            yield return new WaitForRenrenorPanelCloseAnimation(pUIFindMatch);

            transform.localScale = vStart;

            m_delOnClose = () =>
            {
                pUIFindMatch.Open();
            };
        }

        // The scale animates from 1.2 times the resting size back to it, e.g. 1.2 down to 1,
        // alongside a 0.25 second fade in. The board is paused only after the fade finishes.
        StartCoroutine(Auto.ScaleFrom(transform, vTarget, .25f));
		Fade pFade = GetComponent<Fade>();
		yield return StartCoroutine( pFade.FadeTo(0f, 1f, .25f) );

		PauseGame(true);
	}

	protected IEnumerator EndAnimation()
	{
		// The popup grows to 1.2 times its size while fading out. Disable then resets the scale to
		// 1 so the next entrance starts from the right base.
		Vector3 vTarget = transform.localScale * 1.2f;
		StartCoroutine( Auto.ScaleTo(transform, vTarget, .25f) );
		Fade pFade = GetComponent<Fade>();
		yield return StartCoroutine( pFade.FadeTo(1f, 0f, 0.25f) );

        if (m_delOnClose != null)
        {
            m_delOnClose();
            m_delOnClose = null;
        }
        Disable();
	}

	protected virtual void TriggerAnalyticsEvent()
	{
		// The current screen enum's name, in title case, is the analytics screen label.
		string screenName = Singleton<Screens>.Instance.ActualScreen.ToString().toTitleCase();
		PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnCrystalStoreOpened, screenName);
	}

	protected void OnDisable()
	{
        LackingReward = 0;
		PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.ShopClosed, this);
	}

	protected void ShowItems(bool bShow)
	{
		m_pAvailableContainer.SetActive(bShow);
		m_pUnavailableContainer.SetActive(!bShow);

		// Loading is turned off here, so ShowItems ends any loading state begun by
		// SetLoading(true).
		SetLoading(false);
		if (bShow == false)
		{
			if (m_labelUnavailableMessage != null)
			{
				m_labelUnavailableMessage.text = StringTable.GetText("GameCenter_LoginError_Description");
			}
		}
	}

	public void SetLoading(bool bLoading)
	{
		if (m_toggleLoading != null)
		{
			m_toggleLoading.SetToggle(bLoading);
		}
		// Both containers are hidden while loading, so only the loading toggle is visible.
		if (bLoading == true)
		{
			m_pAvailableContainer.SetActive(false);
			m_pUnavailableContainer.SetActive(false);
		}
	}

	protected IEnumerator AnimateLoading()
	{
		yield return null;
	}

	protected void ShowShopUnavailableMessage()
	{
	}

	protected virtual void SetupShop()
	{
		// All slots are hidden first, so slots past the product count stay hidden; if no products
		// come back, every slot stays hidden.
		for (int i = 0; i < m_pShopItems.Length; ++i)
		{
			m_pShopItems[i].gameObject.SetActive(false);
		}

		var items = GetItemsList(POOKS_CURRENCY_ID);
		if (items == null)
		{
			return;
		}
		// Ascending by quantity, so the smallest pack lands in the first slot.
		items = items.OrderBy(x => x["quantity"]).ToList();
		SetShopItems(items);
	}

	protected virtual void OnItemsRefreshFail()
	{
		ShowItems(false);
	}

	protected void OnClickClose()
	{
		gameObject.SetActive(false);
	}

	protected void OnClickRetry()
	{
		StartRetry();
	}

	protected void Disable()
	{
		transform.localScale = new Vector3(1, 1, 1);
		gameObject.SetActive(false);
	}
	
	public void OnClosePressed()
	{
		ClosePopUp();
	}

    public void ClosePopUp()
    {
        // Returns deal badges spawned by SetPromotion to the pool.
        ObjectPool.RecycleAll(m_pDealInstance);

        Singleton<RenrenorBackButton>.Instance.RemoveCallback(ClosePopUp);
        StartCoroutine(EndAnimation());
		SoundManager.PlayOptionScreenClose();
        Singleton<MageMascot>.Instance.ReturnToLastPosition(1f, iTween.EaseType.easeOutBack);

		// The give-up event fires only when no non-null slot reports a click.
		bool bWasClicked = false;
		for(int i = 0; i < m_pShopItems.Length; ++i)
		{
			if (m_pShopItems[i] != null && m_pShopItems[i].WasClicked())
			{
				bWasClicked = true;
				break;
			}
		}

		//Analytics
		if (bWasClicked == false)
		{
			PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnPurchaseGiveUp, "ShopMenu", "none");
		}
    }

	#region InputMethods
	public void EnableInput()
	{
		foreach( Collider pCollider in gameObject.transform.GetComponentsInChildren<Collider>() )
		{
			pCollider.enabled = true;
		}
		foreach( Collider2D pCollider in gameObject.transform.GetComponentsInChildren<Collider2D>() )
		{
			pCollider.enabled = true;
		}
	}

	public void DisableInput()
	{
		foreach( Collider pCollider in gameObject.transform.GetComponentsInChildren<Collider>() )
		{
			pCollider.enabled = false;
		}
		foreach( Collider2D pCollider in gameObject.transform.GetComponentsInChildren<Collider2D>() )
		{
			pCollider.enabled = false;
		}
	}
	#endregion

	#region ItemsMethods

	public virtual void SetShopItems(List<RenrenorStoreProduct> vProducts)
	{
		// Products beyond the slot count are dropped. For example, 6 slots and 4 products fill
		// slots 0 to 3 and leave 4 and 5 untouched.
		int iCanShowItemsCount = Mathf.Min(m_pShopItems.Length, vProducts.Count);
		for (int i = 0; i < iCanShowItemsCount; ++i)
		{
			if (m_pShopItems[i] != null)
			{
				m_pShopItems[i].gameObject.SetActive(true);
				m_pShopItems[i].ShopItemName = vProducts[i].Name;
				Debug.Log("Setting[" + i + "]:" + vProducts[i].ToString());
			}
			else
			{
				Debug.LogError("Null Shop Item:" + i);
			}
		}
	}

	public virtual void SetShopItemsCopy()
	{
		m_pOrderedShopItems = new ShopItem[m_pShopItems.Length];
		Array.Copy(m_pShopItems, m_pOrderedShopItems, m_pShopItems.Length);

		// Sorting a copy leaves m_pShopItems in its inspector order. Nulls go to the end and the
		// rest go in ascending RewardValue order.
		Array.Sort(m_pOrderedShopItems, delegate(ShopItem item1, ShopItem item2)
		{
			if(item1 == null)
				return 1;

			if(item2 == null)
				return -1;
			
			return item1.RewardValue.CompareTo(item2.RewardValue);
		});
	}

	protected void SetPromotion(ShopItem pItem, string dealText = "")
	{
		GameObject dealGo = ObjectPool.Spawn(m_pDealInstance, transform, pItem.transform.position, m_pDealInstance.transform.rotation);
		dealGo.transform.parent = pItem.transform;
		// The badge is parented to the item and placed at the configured x and y, with z set to
		// the item's own local z minus 10.
		dealGo.transform.localPosition = new Vector3(dealLocalPosition.x, dealLocalPosition.y, pItem.transform.localPosition.z - 10);
		tk2dTextMesh pMesh = dealGo.GetComponentInChildren<tk2dTextMesh>();
		pMesh.text = dealText;
	}
	#endregion

	protected virtual void PauseGame(bool bPause)
	{
		if (GameBoard.Instance != null)
		{
			GameBoard.Instance.SetPause(bPause);
		}
	}
	
	protected void StartRetry()
	{
		// Both containers are hidden while RetryUpdate runs. Its result then either rebuilds and
		// shows the items or shows the unavailable message.
		SetLoading(true);
		StartCoroutine(
			RetryUpdate(
				(bool bSuccess) =>
				{
					SetLoading(false);

					if (bSuccess == true)
					{
						SetupShop();
						ShowItems(true);
					}
					else
					{

						ShowItems(false);
					}
				}
			)
		);
	}

	protected IEnumerator RetryUpdate(Action<bool> delOnFinish)
	{
		bool bSuccess = false;

		GameWebService.GetInstance().CheckConnection(false, false);
		// WaitForSecondsRealtime is used so the wait ignores Time.timeScale.
		yield return new WaitForSecondsRealtime(1f);
		{
			// Null means the ping has not answered yet. It is polled every frame, with no timeout.
			bool? bPingResult = null;

			GameWebService.GetInstance().PingServer(
				delegate(RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse)
				{
					bPingResult = false;
					if (pResponse.Passed())
						bPingResult = true;
				}
			);

			while(bPingResult.HasValue == false)
			{
				yield return null;
			}

			if (bPingResult.Value)
			{
				// Success needs both a passing ping and a true result from the settings check,
				// which is polled every 0.2 seconds.
				bool? bGameDataUptoDate = null;

				if(bGameDataUptoDate.HasValue == false)
				{
					GameWebService.GetInstance().CheckDownloadGameSettings
					(
						delegate(bool bResult)
						{
							bGameDataUptoDate = bResult;
						}
					);

					while(bGameDataUptoDate.HasValue == false)
					{
						yield return new WaitForSecondsRealtime(.2f);
					}
				}

				if(bGameDataUptoDate.Value)
				{
					bSuccess = true;
				}
			}
		}

		// The callback gets false for a failed ping or stale settings.
		if (delOnFinish != null)
		{
			delOnFinish(bSuccess);
		}
	}

	protected List<RenrenorStoreProduct> GetItemsList(string itemId)
	{
		var items = RenrenorDirect.Store.GetAvailableProducts();

		// Returns null for a null or empty list, so SetupShop leaves every slot hidden.
		if(items == null || items.Count <= 0)
		{
			Debug.LogError("emprty product list!");
			return null;
		}

		// Walking backwards keeps RemoveAt from shifting entries not yet visited. For example,
		// with three items where index 1 is energy, only index 1 is removed. Null entries or
		// entries without item_type are removed too, and the store's list is filtered in place.
		for(int i = items.Count - 1; i >= 0; --i)
		{
			if (items[i] != null && items[i]["item_type"] != null)
			{
				if (items[i]["item_type"].ToString() != itemId)
				{
					items.RemoveAt(i);
				}
			}
			else
			{
				items.RemoveAt(i);
				continue;
			}
		}

		return items;
	}
}
