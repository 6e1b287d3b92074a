/*
 * Displays one store product's name, description, identifier and price in UI text fields and buys
 * one unit of it through a RenrenorStoreManager looked up in the scene on each enable. LoadProduct
 * fills the labels and stores the product. The purchase button is interactable only while a
 * product is stored and the component is enabled. Purchase passes three callbacks to the manager
 * for success, failure and cancellation, and each of them only logs the result.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one store product and buys it through the RenrenorStoreManager found in the scene.
/// </summary>
public class ProductUI : MonoBehaviour
{
    [SerializeField]
    private Text m_pProductName;
    [SerializeField]
    private Text m_pProductDescription;
    [SerializeField]
    private Text m_pProductIdentifier;
    [SerializeField]
    private Text m_pPrice;

    [SerializeField]
    private UnityEngine.UI.Button m_pPurchaseButton;

    /// <summary>
    /// Set only by LoadProduct and never cleared, so a disabled and re-enabled component keeps its
    /// product.
    /// </summary>
    private Solmevio.AsyncStore.IRenrenorAsyncStoreProduct m_pBaseProduct = null;

    private Solmevio.Store.RenrenorStoreManager m_pRenrenorStoreManager;

    protected virtual void OnEnable()
    {
        // The button is reset first and turned back on only if a product was already loaded, since
        // LoadProduct may have run while the component was disabled.
        m_pPurchaseButton.interactable = false;

        if (m_pBaseProduct != null)
        {
            m_pPurchaseButton.interactable = true;
        }

        // Looked up again on every enable. It stays null when the scene has no manager, and
        // Purchase then logs an error instead of buying.
        m_pRenrenorStoreManager = FindObjectOfType<Solmevio.Store.RenrenorStoreManager>();
    }

    protected virtual void OnDisable()
    {
        m_pPurchaseButton.interactable = false;
    }

    public void LoadProduct(Solmevio.Store.RenrenorStoreProduct pProduct)
    {
        // Null, or the product already shown, skips relabelling, but the button state below is
        // refreshed in every case.
        if (pProduct != null && pProduct != m_pBaseProduct)
        {
            m_pProductName.text = ValidateString(pProduct.Name);
            m_pProductDescription.text = ValidateString(pProduct.Description);
            m_pProductIdentifier.text = ValidateString(pProduct.ProductIdentifier);
            m_pPrice.text = ValidateString(pProduct.FormattedPrice);

            m_pBaseProduct = pProduct;
        }

        m_pPurchaseButton.interactable = m_pBaseProduct != null && enabled;
    }

    public void Purchase()
    {
        if (m_pBaseProduct != null && m_pRenrenorStoreManager != null)
        {
            // The purchase is keyed by the text in the name label, which LoadProduct set from the
            // product's Name through ValidateString.
            string pProductName = m_pProductName.text;
            int iQuantity = 1;

            m_pRenrenorStoreManager.PurchaseProductByProductName(pProductName, iQuantity, PurchaseSuccess, PurchaseFailed, PurchaseCancelled);
        }
        else
        {
            Debug.LogError("[ProductUI]: BaseProduct and RenrenorStoreManager cannot be null!");
        }
    }

    private void PurchaseCancelled(string sResult)
    {
        Debug.Log("[ProductUI]: Purchase cancelled. Result: " + sResult);
    }

    private void PurchaseFailed(string sResult)
    {
        Debug.Log("[ProductUI]: Purchase failed. Result: " + sResult);
    }

    private void PurchaseSuccess(string sResult)
    {
        Debug.Log("[ProductUI]: Purchase successful. Result: " + sResult);
    }

    /// <summary>
    /// Replaces null or empty strings with a visible placeholder so that no label is left blank.
    /// </summary>
    private string ValidateString(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return "NO DATA";
        }

        return s;
    }
}
