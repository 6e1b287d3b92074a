/*
 * Pays for a store product through a web checkout page. Purchase shows a loading popup and
 * registers a pre-order with the game web service. On a passing response, the returned transaction
 * id goes into the checkout URL, which opens in a web view created for it. When the page finishes
 * loading, the view and the toggled UI are shown and the loading popup closes. OnCloseClick
 * reverses this and destroys the view.
 */
using Solmevio.Patterns;
using Solmevio.Utils;
using Solmevio.Localization;
using Solmevio.Store;
using UnityEngine;
using Solmevio.JSON;

public class UniWebViewPayment : Singleton<UniWebViewPayment> 
{
    [SerializeField]
    private UIRenrenorToggledObjects m_pToggle;

    private UniWebView m_pUniWebView;
    private RenrenorStoreProduct m_pProduct;

    private PopUp m_pLoadingPopup;

    public void Purchase(RenrenorStoreProduct pProduct)
    {
        m_pProduct = pProduct;
        
        m_pLoadingPopup = Singleton<PopUpManager>.Instance.ShowMessagePopup(string.Empty, StringTable.GetText("LOADING"), string.Empty);
        m_pLoadingPopup.CloseOnUnfocus = false;

        float fPrice = -1;
        // If the price string does not parse, TryParse sets fPrice to 0 and the pre-order is sent
        // with that price.
        float.TryParse(pProduct.Price, out fPrice);

        GameWebService.GetInstance().CallProcessVirtualStorePreOrder(pProduct.ProductIdentifier, AvailableStore.BACALHAU, fPrice, pProduct.CurrencyCode, (pRequest, pResponse) =>
        {
            if (pResponse.Passed())
            {
                JsonObjectHelper pResultObj = GameWebService.GetJsonObjectResult(pResponse);
                if (pResultObj != null)
                {
                    string sTransactionID = pResultObj.GetString("transaction_id");
                    string sWebLink = SingletonClass<GameManager>.Instance.GameDefs.GetBoaCompraCheckoutURL();

                    // Example: transaction id T with Spanish selected gives the checkout URL
                    // followed by ?order=T&language=es.
                    string sURL = sWebLink + "?order=" + sTransactionID + "&language=" + GetLanguage();
                    Debug.Log(sURL);

                    ShowWebView(sURL);
                }
            }
            else
            {
                // A failed request stores this error popup, which has an ok button, in the same
                // field as the loading popup.
                m_pLoadingPopup = Singleton<PopUpManager>.Instance.ShowMessagePopup(string.Empty, StringTable.GetText("REQUEST_UNSUCCESSFUL"), "ok");
            }
        });
    }

    private string GetLanguage()
    {
        switch (Lokaki.GetCurrentLanguage())
        {
            case Lokaki.LANGUAGES.PORTUGUESE:
                return "pt-BR";
            case Lokaki.LANGUAGES.SPANISH:
                return "es";
            default:
                return "en";
        }
    }

    private void ShowWebView(string sURL)
    {
        m_pUniWebView = new GameObject("WebView").AddComponent<UniWebView>();
        m_pUniWebView.toolBarShow = true;
        m_pUniWebView.backButtonEnable = false;
        m_pUniWebView.zoomEnable = true;
        m_pUniWebView.toolBarShow = false;
        m_pUniWebView.SetSpinnerLabelText(StringTable.GetText("LOADING"));

        m_pUniWebView.OnLoadComplete += OnLoadComplete;
        m_pUniWebView.OnReceivedMessage += OnReceivedMessage;
        m_pUniWebView.OnWebViewShouldClose += OnWebViewShouldClose;

        // The bottom inset is 8% of screen height, truncated, for example 153 pixels on a screen
        // 1920 pixels tall.
        m_pUniWebView.insets = new UniWebViewEdgeInsets(0,0,(int)(Screen.height * 0.08f), 0);
        m_pUniWebView.url = sURL;
        m_pUniWebView.Load();
    }

    private void OnLoadComplete(UniWebView webView, bool success, string errorMessage) 
    {
        if (success) 
        {
            Debug.Log("uniwebview load complete (" + webView.currentUrl + ")");

            m_pUniWebView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            m_pToggle.SetToggle(true);
        } 
        // The loading popup closes whether or not the page loaded, but the view is shown only on
        // success.
        if (m_pLoadingPopup != null)
        {
            m_pLoadingPopup.ClosePopup(false);
        }
    }

    private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) 
    {
        Debug.Log("OnReceivedMesage: " + message.path);
    }

    private bool OnWebViewShouldClose(UniWebView webView)
    {
        Singleton<PopUpManager>.Instance.ShowMessagePopup(string.Empty, "purchase canceled", "ok");
        // Returning false keeps the web view open; only OnCloseClick destroys it.
        return false;
    }

    public void OnCloseClick()
    {
        m_pToggle.SetToggle(false);
        // The view's GameObject is destroyed only after the hide animation finishes.
        m_pUniWebView.Hide(false, UniWebViewTransitionEdge.Top, .4f, (() =>
        {
            GameObject.Destroy(m_pUniWebView.gameObject);
        }));
    }
}
