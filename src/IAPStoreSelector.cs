/*
 * Lets the player choose between the default store and a BoaCompra web payment before a purchase
 * starts, or skips the choice. InitiatePurchase stores the product name. If the player has the
 * BoaCompra segment tag, the selector panel is shown with button and back-button callbacks;
 * otherwise the default store path runs at once. Each choice closes the panel, fires a
 * purchase-start event and hands the product to ShopManager or UniWebViewPayment.
 */
using Solmevio.NGUI;
using Solmevio.Patterns;
using Solmevio.SegmentSystem;
using Solmevio.Store;
using UnityEngine;

public class IAPStoreSelector : Singleton<IAPStoreSelector>
{
    [SerializeField]
    private GameObject m_content;

    [SerializeField]
    private UIRenrenorButton m_defaultStoreButton;

    [SerializeField]
    private UIRenrenorButton m_pagSeguroButton;

    private string m_sProductName;
    /// <summary>
    /// Starts true, so closing through the back button reports a give-up; both selection handlers
    /// clear it before they call Close.
    /// </summary>
    private bool m_bGiveUp = true;

    public void InitiatePurchase(string sProductName)
    {
        m_sProductName = sProductName;

        InitializeOptions();
    }

    private void InitializeOptions()
    {
        if (Segmenting.HasTag("BoaCompra"))
        {
            Singleton<MageMascot>.Instance.SetRenderingOrder(-2);
            
            // Listeners are added each time the panel is shown and cleared in Close, so they do
            // not pile up across openings.
            m_pagSeguroButton.onClick.Add(new EventDelegate(OnBoaCompraSelected));
            m_defaultStoreButton.onClick.Add(new EventDelegate(OnDefaultStoreSelected));
            Singleton<RenrenorBackButton>.Instance.AddCallback(delegate { Close(); });
            m_content.SetActive(true);
            PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnIAPStoreSelectorOpen, GetStoreProduct().ProductIdentifier);
        }
        else
        {
            OnDefaultStoreSelected();
        }
    }

    private string GetStoreType()
    {
        var result = string.Empty;
        result = "GoogleIAB";
		return result;
    }

    public RenrenorStoreProduct GetStoreProduct()
    {
        return RenrenorDirect.Store.GetProductByName(m_sProductName);
    }

    private void OnDefaultStoreSelected()
    {
        m_bGiveUp = false;
        // Close runs first, so its close event carries the cleared give-up flag before the
        // purchase-start event fires.
        Close();
        PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnPurchaseStart, GetStoreType(), GetStoreProduct().ProductIdentifier);
        SingletonComponent<ShopManager>.Instance.Purchase(m_sProductName, GetStoreType());
    }

    private void OnBoaCompraSelected()
    {
        m_bGiveUp = false;
        Close();
        var pProduct = RenrenorDirect.Store.GetProductByName(m_sProductName);
        PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnPurchaseStart, "BoaCompra", pProduct.ProductIdentifier);
        Singleton<UniWebViewPayment>.Instance.Purchase(pProduct);
    }

    public void Close()
    {
        m_content.SetActive(false);
        m_defaultStoreButton.onClick.Clear();
        m_pagSeguroButton.onClick.Clear();
        PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnIAPStoreSelectorClose, m_bGiveUp, m_sProductName);
        if(m_bGiveUp)
            PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnPurchaseGiveUp, "IAPStoreSelector", m_sProductName);
    }
}
