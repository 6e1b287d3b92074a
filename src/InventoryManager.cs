/*
 * Keeps one player's inventory in memory as a dictionary from item name to InventoryData holding
 * type, quantity and level. The dictionary is filled from Inventory rows at construction or
 * through LoadInventory, changed by the Add, Set and Consume calls, and turned back into Inventory
 * rows by ToInventoryList. The powerup, collection item and collection wrappers all reach the same
 * dictionary and differ only in the item type they store, kept as the enum name string. The string
 * powerup overloads convert through the enum first, so their keys match the enum names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using POWER_UP = Pooks.PowerupType;

public class InventoryManager
{
	private long m_iPlayerId;
	private Dictionary<string,InventoryData> m_lInventoryList;

	public InventoryManager(long iPlayerId, List<Inventory> lInventoryList ){
		
		m_iPlayerId = iPlayerId;
		m_lInventoryList = new Dictionary<string, InventoryData>();

		LoadInventory(lInventoryList);
	}

	public void LoadInventory(List<Inventory> lInventoryList)
	{
		foreach(Inventory pInventory in lInventoryList)
		{
			// On a duplicate name the first entry is kept and later ones only log a warning; every
			// loaded entry starts at level 1.
			if(!m_lInventoryList.ContainsKey(pInventory.item))
			{
				m_lInventoryList.Add(pInventory.item, new InventoryData(pInventory.item, pInventory.item_type, pInventory.quantity, 1));
			}else
			{
				UnityEngine.Debug.LogWarning("Inventory have duplicated entries");
			}

		}
	}

	public List<Inventory> ToInventoryList()
	{
		List<Inventory> pInventoryList = new List<Inventory>();
		
		foreach(KeyValuePair<string,InventoryData> pInventoryData in m_lInventoryList)
		{
			Inventory pInventory = new Inventory();

			pInventory.player_id = m_iPlayerId;
			pInventory.quantity = pInventoryData.Value.Quantity;
			pInventory.item = pInventoryData.Value.Name;
			pInventory.item_type = pInventoryData.Value.Type;
			// The sid is the player id with the item name appended and no separator: player 42 and
			// item X give "42X".
			pInventory.sid = m_iPlayerId+""+pInventoryData.Value.Name;

			pInventoryList.Add(pInventory);
		}

		return pInventoryList;
	}


	public int GetItem( string sItemID)
	{
		int iQuantity = 0;

		// A missing item reads as quantity 0 rather than failing.
		if(m_lInventoryList.ContainsKey(sItemID))
		{
			iQuantity = m_lInventoryList[sItemID].Quantity;
		}

		return iQuantity;
	}

	public void ConsumeItem(string sItemID, int iQuantity = 1)
	{
		if(!m_lInventoryList.ContainsKey(sItemID))
		{
			throw new Exception("TRYING TO CONSUME A ITEM THAT PLAYER DONT HAVE");
		}

		// GetCollection only forwards to GetItem, so this reads the current quantity for items of
		// any type. The result is clamped at zero: holding 3 and consuming 5 leaves 0, and the
		// entry is kept.
		int iCurrentQuantity = GetCollection( sItemID );
		m_lInventoryList[sItemID].Quantity = UnityEngine.Mathf.Max(0,iCurrentQuantity - iQuantity);
	}

	public void AddItem(string sItemID, ITEM_TYPE eType,  int iQuantity)
	{
		if(!m_lInventoryList.ContainsKey(sItemID))
		{
			m_lInventoryList.Add(sItemID, new InventoryData(sItemID, eType.ToString(), iQuantity, 1 ));
		}else
		{

			// An existing item keeps its stored type and ignores eType, and adding always resets
			// its level to 1.
			m_lInventoryList[sItemID].Quantity += iQuantity;
			m_lInventoryList[sItemID].Level = 1;
		}
	}
	public void SetItem(string sItemID, ITEM_TYPE eType, int iQuantity, int iLevel)
	{
		if(!m_lInventoryList.ContainsKey(sItemID))
		{
			m_lInventoryList.Add(sItemID, new InventoryData(sItemID, eType.ToString(), iQuantity, iLevel ));
		}else
		{
			// Overwrites quantity and level; the stored type of an existing item stays unchanged.
			m_lInventoryList[sItemID].Quantity = iQuantity;
			m_lInventoryList[sItemID].Level = iLevel;
		}
	}

	#region POWERUPS
	public int GetPowerupAvailable( POWER_UP ePowerUp)
	{
		int iQuantity = GetItem(ePowerUp.ToString());
		return iQuantity;
	}
	public void ConsumePowerup(POWER_UP ePowerUp, int iQuantity=1)
	{
		ConsumeItem( ePowerUp.ToString(), iQuantity );
	}

	public void ConsumePowerup(string sPowerUp, int iQuantity=1)
	{
		POWER_UP ePowerUp = sPowerUp.ConvertEnum<POWER_UP>();
		ConsumeItem( ePowerUp.ToString(), iQuantity );
	}

	public void AddPowerup(POWER_UP ePowerUp, int iQuantity)
	{
		AddItem( ePowerUp.ToString(), ITEM_TYPE.PowerUp, iQuantity );
	}

	public void AddPowerup(string sPowerUp, int iQuantity)
	{
		POWER_UP ePowerUp = sPowerUp.ConvertEnum<POWER_UP>();
		AddPowerup(ePowerUp, iQuantity);
	}


	public void SetPowerup(POWER_UP ePowerUp, int iQuantity, int iLevel)
	{
		SetItem( ePowerUp.ToString(),ITEM_TYPE.PowerUp, iQuantity, iLevel );
	}
	
	public void SetPowerup(string sPowerUp, int iQuantity)
	{
		POWER_UP ePowerUp = sPowerUp.ConvertEnum<POWER_UP>();
		// This string overload always sets level 1.
		SetPowerup( ePowerUp, iQuantity, 1 );
	}

	#endregion POWERUPS

	#region COLLECTION_ITEMS
	public int GetCollectionItem( string sCollectionItemId)
	{
		int iQuantity = GetItem(sCollectionItemId);
		return iQuantity;
	}
	public void ConsumeCollectionItem(string sCollectionItemId, int iQuantity=1)
	{
		ConsumeItem( sCollectionItemId, iQuantity );
	}
	
	public void AddCollectionItem(string sCollectionItemId, int iQuantity)
	{
		AddItem( sCollectionItemId, ITEM_TYPE.CollectionItem, iQuantity );
	}


	public void SetCollectionItem(string sCollectionItemId, int iQuantity, int iLevel)
	{
		SetItem( sCollectionItemId,ITEM_TYPE.CollectionItem, iQuantity ,iLevel);
	}

	public bool HasCollectionItem(string sCollectionItemId)
	{
		int iQuantity = GetCollectionItem(sCollectionItemId);
		// An item consumed down to 0 keeps its entry but reports false here.
		if( iQuantity > 0)
		{
			return true;
		}
		
		return false;
	}
	#endregion COLLECTION_ITEMS

	#region COLLECTIONS
	public int GetCollectionCount()
	{
		int iNum = 0;
		foreach(KeyValuePair<string,InventoryData> pInventoryData in m_lInventoryList)
		{
			// Compares the stored type string with the enum name, so rows loaded with a
			// differently spelled item_type are not counted; matching entries count whatever their
			// quantity, including 0.
			if(pInventoryData.Value.Type == ITEM_TYPE.Collection.ToString())
			{
				iNum++;
			}
		}

		return iNum;
	}

	public int GetCollection( string sCollectionId)
	{
		int iQuantity = GetItem(sCollectionId);
		return iQuantity;
	}
	public void ConsumeCollection(string sCollectionId, int iQuantity=1)
	{
		ConsumeItem( sCollectionId, iQuantity );
	}
	
	public void AddCollection(string sCollectionId, int iQuantity)
	{
		AddItem( sCollectionId, ITEM_TYPE.Collection, iQuantity );
	}
	
	
	public void SetCollection(string sCollectionId, int iQuantity, int iLevel)
	{
		SetItem( sCollectionId,ITEM_TYPE.Collection, iQuantity ,iLevel);
	}
	#endregion COLLECTIONS
}
