using System.Collections;

public partial class GiftData
{
	/// <summary>
	/// Where a gift comes from (GetOrigin/SetOrigin); the popup titles PvP rewards by these.
	/// </summary>
	public enum ORIGIN_TYPE
	{
		PVP_WIN = 4,
		PVP_LOSE = 5
	}

	/// <summary>
	/// The gift with the keys FromHashtable reads.
	/// </summary>
	public Hashtable ToHashtable()
	{
		Hashtable pHash = new Hashtable();
		pHash["id"] = m_iGiftId;
		pHash["item_type"] = m_eItemType.ToString();
		pHash["item_name"] = m_sRewardName;
		pHash["quantity"] = m_iQuantity;
		pHash["silent"] = (int)(m_bSilent ? BOOL_TYPE.TRUE : BOOL_TYPE.FALSE);
		pHash["sender_id"] = m_iSenderId;
		pHash["origin"] = m_iOrigin;
		return pHash;
	}
}
