/*
 * Displays a price as a crystal icon with a number, dims both to half alpha when disabled, and
 * attempts purchases against the player's currency. Child components are looked up lazily on first
 * use.
 */
using UnityEngine;

public class Price : MonoBehaviour
{
    private SpriteRenderer m_pCrystalSprite;

    protected SpriteRenderer CrystalSprite
    {
        get
        {
            if (m_pCrystalSprite == null)
            {
                m_pCrystalSprite = GetComponentInChildren<SpriteRenderer>();
            }
            return m_pCrystalSprite;
        }
        set
        {
            if (m_pCrystalSprite == null)
            {
                m_pCrystalSprite = GetComponentInChildren<SpriteRenderer>();
            }
            m_pCrystalSprite = value;
        }
    }

    private tk2dTextMesh m_pTextMesh;

    protected tk2dTextMesh TextMesh
    {
        get
        {
            if (m_pTextMesh == null)
            {
                m_pTextMesh = GetComponentInChildren<tk2dTextMesh>();
            }
            return m_pTextMesh;
        }
        set
        {
            if (m_pTextMesh == null)
            {
                m_pTextMesh = GetComponentInChildren<tk2dTextMesh>();
            }
            m_pTextMesh = value;
        }
    }

    private int m_iValue = 0;

    public int Value
    {
        get 
        { 
            return m_iValue; 
        }
        set
        {
            if (value != m_iValue)
            {
                // The text is rewritten only on a change, so setting the starting value of 0
                // leaves the label untouched.
                TextMesh.text = value.ToString();
            }
            m_iValue = value;
        }
    }

    public virtual void OnEnable()
    {
        CrystalSprite.color = Color.white;
        TextMesh.color = Color.white;
    }

    public virtual void OnDisable()
    {
        CrystalSprite.color = new Color(1, 1, 1, 0.5f);
        TextMesh.color = new Color(1, 1, 1, 0.5f);
    }

    /// <summary>
    /// Uses the stored Value as the price.
    /// </summary>
    public bool TryBuy(GameObject pCancelTarget, string sCancelMethodName)
    {
        return TryBuy(m_iValue, pCancelTarget, sCancelMethodName);
    }

    /// <summary>
    /// With enough currency, it deducts the price and returns true. Otherwise it opens the buy
    /// pop-up with the shortfall and the optional cancel target and method, then returns false.
    /// Example: a price of 50 with 30 owned shows 20.
    /// </summary>
    public static bool TryBuy(int iValue, GameObject pCancelTarget = null, string sCancelMethodName = null)
    {
        if (PlayerStatus.Instance.HasEnoughCurrency(iValue))
        {
            PlayerStatus.Instance.SubtractCurrency(iValue, false);
            return true;
        }

        int iAmount = iValue - PlayerStatus.Instance.GetPlayerCurrency();
        Singleton<PopUpManager>.Instance.ShowBuyPopUp(pCancelTarget, sCancelMethodName, iAmount);

        return false;
    }
}
