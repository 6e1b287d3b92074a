/*
 * Shows one store product's price and reward text and starts its purchase when the buy button is
 * clicked. Awake wires the button to send OnClickBuy to this object. Setting ShopItemName reloads
 * the labels from the product found under that name. OnClickBuy records the click, which
 * WasClicked reports until the next enable, and hands the item name to the IAP store selector.
 */
using UnityEngine;

using Solmevio.Store;
using Solmevio.Utils;

public class ShopItem : AutoReferenceMonoBehaviour
{
    public string ShopItemName { set { m_ShopItemName = value; UpdateInfo(); } }

    [SerializeField]
    protected tk2dTextMesh m_labelPrice;
    [SerializeField]
    protected tk2dTextMesh m_labelRewardValue;

    [SerializeField]
    protected Button m_btnOnBuy;

    [SerializeField]
    protected string m_ShopItemName;

    protected bool m_bClicked = false;

    protected PopUp m_pPurchaseProcessingPopUp;

    public void OnEnable()
    {
        m_bClicked = false;
    }

    public bool WasClicked()
    {
        return m_bClicked;
    }

    public int RewardValue { set; get; }

    protected virtual void Awake()
    {
        RewardValue = 0;

        SetListener(this.gameObject, "OnClickBuy");
    }

    protected virtual void UpdateInfo()
    {
        RenrenorStoreProduct pProduct = RenrenorDirect.Store.GetProductByName(m_ShopItemName);

        if (pProduct != null)
        {
            // The product's extra data must hold a "quantity" entry that casts to int. For the two
            // life refill products that entry is a duration in seconds.
            int iQuantityPerItem = (int)pProduct.ExtraData["quantity"];

            m_labelPrice.text = string.Format("{0:C2}", pProduct.FormattedPrice);
            m_labelRewardValue.text = RenrenorGeneralUtility.ThousandFormat(RewardValue);

            string sRewardValue;

            switch (pProduct.Name)
            {
                case "life.refill1":
                    // Example: a quantity of 172800 seconds is 2 days, so <days> in the text is
                    // replaced by 2.
                    sRewardValue = StringTable.GetText("LIFESHOP_DAYS", "<days>", System.TimeSpan.FromSeconds(iQuantityPerItem).TotalDays.ToString());
                    break;
                case "life.refill2":
                    sRewardValue = StringTable.GetText("LIFESHOP_DAYS", "<days>", System.TimeSpan.FromSeconds(iQuantityPerItem).TotalDays.ToString());
                    break;
                case "life.unlimited":
                    sRewardValue = StringTable.GetText("LIFESHOP_FOREVER");
                    break;
                default:
                    sRewardValue = RenrenorGeneralUtility.ThousandFormat(iQuantityPerItem);
                    break;
            }
            
            m_labelRewardValue.text = sRewardValue;
            // After a product is found, the reward label shows sRewardValue and RewardValue holds
            // the product quantity.
            RewardValue = iQuantityPerItem;
        }
    }

    public void SetListener(GameObject obj, string methodName)
    {
        if (m_btnOnBuy != null)
        {
            // The button sends the named message to the target object; without a button, nothing
            // is wired.
            m_btnOnBuy.Target = obj;
            m_btnOnBuy.Message = methodName;
        }
    }

    protected virtual void OnClickBuy()
    {
        m_bClicked = true;

        Singleton<IAPStoreSelector>.Instance.InitiatePurchase(m_ShopItemName);
    }
}
