using UnityEngine;
using System.Collections;

using Solmevio.JSON;

[System.Diagnostics.DebuggerDisplay("Type = {m_eItemType}, Name = {m_sRewardName} x{m_iQuantity} (id={m_iGiftId})")]
public partial class GiftData : IRenrenorHashObject, IRewardItem
{
	protected long m_iGiftId;
	protected ITEM_TYPE m_eItemType;
	protected string m_sRewardName;
	protected int m_iQuantity;

	protected PlayerData m_pSender;
	protected long m_iSenderId;
	
	protected bool m_bSilent;

	protected bool m_bConsumed;
	protected int m_iOrigin;

	public GiftData()
	{
		m_bConsumed = false;
	}

	public GiftData(System.Collections.Hashtable pHash)
	{
		FromHashtable(pHash);
	}

	public GiftData(ITEM_TYPE eType, string sRewardName, int iQuantity, bool bSilent)
	{
		m_iGiftId = System.DateTime.UtcNow.Ticks;
		m_iSenderId = (long)SENDER_TYPE.System;
		m_iOrigin = 0;

		m_eItemType = eType;
		m_sRewardName = sRewardName;
		m_iQuantity = iQuantity;
		m_bSilent = bSilent;
		m_bConsumed = false;
	}

	public GiftData(Solmevio.Store.RenrenorStoreProduct pProduct)
	{
		m_iGiftId = System.DateTime.UtcNow.Ticks;
		m_iSenderId = (long)SENDER_TYPE.System;
		m_iOrigin = 0;
		
		m_eItemType = pProduct["item_type"].ToString().ConvertEnum<ITEM_TYPE>();
		m_sRewardName = pProduct.Name;
		m_iQuantity = pProduct["quantity"].ToString().ToInt(0);
		m_bSilent = true;
		m_bConsumed = false;
	}

	public long GetGiftId()
	{
		return m_iGiftId;
	}
	
	public void SetSenderData(PlayerData pSender)
	{
		m_pSender = pSender;
	}

	public PlayerData GetSenderData()
	{
		return m_pSender;
	}
	
	public long GetSenderId()
	{
		return m_iSenderId;
	}

	public int GetOrigin()
	{
		return m_iOrigin;
	}

	public void SetOrigin(int iOrigin){
		m_iOrigin = iOrigin;
	}

	public bool IsSilent()
	{
		return m_bSilent;
	}
	
	public ITEM_TYPE GetRewardType()
	{
		return m_eItemType;
	}

	public string GetRewardName()
	{
		return m_sRewardName;
	}
	
	public int GetRewardQuantity()
	{
		return m_iQuantity;
	}

	public void FromHashtable(System.Collections.Hashtable pHash)
	{
		if(pHash == null) { return; }

		m_bConsumed = false;

		string sKey = "id";
		if(pHash.ContainsKey(sKey)){
			m_iGiftId = long.Parse(pHash[sKey].ToString());
		}

		sKey = "item_type";
		if(pHash.ContainsKey(sKey)){
			m_eItemType = pHash[sKey].ToString().ConvertEnum<ITEM_TYPE>();
		}

		sKey = "item_name";
		if(pHash.ContainsKey(sKey)){
			m_sRewardName = pHash[sKey].ToString();
		}

		sKey = "quantity";
		if(pHash.ContainsKey(sKey)){
			m_iQuantity = int.Parse(pHash[sKey].ToString());
		}

		sKey = "silent";
		if(pHash.ContainsKey(sKey)){
			m_bSilent = int.Parse(pHash[sKey].ToString()) == (int)BOOL_TYPE.TRUE;
		}

		sKey = "sender_id";
		if(pHash.ContainsKey(sKey)){
			m_iSenderId = long.Parse(pHash[sKey].ToString());
		}

		sKey = "origin";
		if(pHash.ContainsKey(sKey)){
			m_iOrigin = int.Parse(pHash[sKey].ToString());
		}

		if(m_iSenderId > 0)
		{
			sKey = "sender";
			if(pHash.ContainsKey(sKey)){
				Player pSender = new Player();
				pSender.FromHashtable((System.Collections.Hashtable)pHash[sKey]);
			}
		}

	}

	public void Consume()
	{
		m_bConsumed = true;
	}

	public bool IsConsumed()
	{
		return m_bConsumed;
	}

#if _DEVELOPMENT_BUILD_
	public static GiftData[] _testCreateFake(int iAmount = 0)
	{
		if(iAmount <= 0){
			iAmount = Random.Range(0, 12);
		}
		
		GiftData[] rgGiftDatas = new GiftData[iAmount];

		ITEM_TYPE[] rgItemTypes = new ITEM_TYPE[] {
			ITEM_TYPE.CollectionItem,
			ITEM_TYPE.PowerUp,
			ITEM_TYPE.Energy,
			ITEM_TYPE.Coin
		};

		for (int i = 0; i < rgGiftDatas.Length; i++) {
			GiftData pGiftData = new GiftData();
			pGiftData._testSetFake(UtilityScript.GetRandomValue(rgItemTypes));
			rgGiftDatas[i] = pGiftData;
		}

		return rgGiftDatas;
	}
	
	public void _testSetFake(ITEM_TYPE eItemType)
	{
		m_eItemType = eItemType;
		
		if(eItemType == ITEM_TYPE.PowerUp)
		{
			m_sRewardName = UtilityScript.GetRandomValue(UtilityScript.GetEnumValues<POWER_UP>()).ToString();
			m_iQuantity = Random.Range(1, 10);

		}
		else if(eItemType == ITEM_TYPE.CollectionItem)
		{
			m_sRewardName = string.Format("Collection{0}Item{1}", Random.Range(1, 13), Random.Range(1,6));
			m_iQuantity = 1;

		}
		else if(eItemType == ITEM_TYPE.Energy)
		{
			m_sRewardName = "Energy";
			m_iQuantity = Random.Range(1, 5);

		}
		else if(eItemType == ITEM_TYPE.Coin)
		{
			m_sRewardName = "Coin";
			m_iQuantity = Random.Range(1, 10) * 500;
		}
	}
#endif
}
