/*
 * Shop item variant that fills its price and quantity labels only when its type is STORE. The
 * FACEBOOK type leaves the labels as they are. OnRequestSend only logs the request id.
 */
using UnityEngine;

using Solmevio;
using Solmevio.JSON;
using Solmevio.Utils;
using Solmevio.Store;

public class ShopItemNoLives : ShopItem
{
    enum ItemType
    {
        STORE = 0,
        FACEBOOK = 1
    }

    [SerializeField]
    private tk2dTextMesh m_labelDescription;

    [SerializeField]
    private ItemType m_eType;

    protected override void UpdateInfo()
    {
        switch (m_eType)
        {
            case ItemType.STORE:
                {
                    RenrenorStoreProduct pProduct = RenrenorDirect.Store.GetProductByName(m_ShopItemName);

                    if (pProduct != null)
                    {
                        // The "quantity" extra-data entry must cast to int; the label shows it
                        // with thousand formatting.
                        int lives = (int)pProduct.ExtraData["quantity"];

                        m_labelPrice.text = string.Format("{0:C2}", pProduct.FormattedPrice);

                        m_labelRewardValue.text = m_labelRewardValue.text = RenrenorGeneralUtility.ThousandFormat(lives);
                    }

                    break;
                }
        }
    }

    void OnRequestSend(string sRequestId, string[] sFbIds)
    {
        Debug.Log("Request sent with id: " + sRequestId);
    }
}
