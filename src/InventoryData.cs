/*
 * Describes one inventory item by name, type, quantity and level, and converts it to and from a
 * JSON object keyed item, item_type, quantity and level.
 */
using UnityEngine;
using System.Collections;

using Solmevio.JSON;

public class InventoryData : IJsonObject
{
	public InventoryData(string sName, string sType, int iQuantity = 0, int iLevel = 1)
	{
		Name = sName;
		Type = sType;
		Quantity = iQuantity;
		// Quantity defaults to 0 and level to 1 when they are not given.
		Level = iLevel;
	}

	public InventoryData(string sJson)
	{
		FromJson(sJson);
	}

	public string Name
	{
		get;
		private set;
	}

	public string Type
	{
		get;
		private set;
	}

	public int Quantity
	{
		get;
		set;
	}

	public int Level
	{
		get;
		set;	
	}

	public string ToJson()
	{
		System.Collections.Hashtable pJson = new System.Collections.Hashtable();
		
		pJson.Add("item", Name);
		pJson.Add("item_type", Type);
		// Quantity and level are written as strings, not as numbers.
		pJson.Add("quantity", Quantity.ToString());
		pJson.Add("level", Level.ToString());

		return MiniJSON.JsonEncode(pJson);
	}
	
	public void FromJson(string sJson)
	{
		// Keys missing from the JSON leave the current values unchanged, so the JSON constructor
		// leaves them at null or 0.
		JsonObjectHelper pJsonHelper = new JsonObjectHelper(sJson);
		
		if(pJsonHelper.IsInitialized())
		{
			if(pJsonHelper.ContainsKey("item")){
				Name = pJsonHelper.GetString("item", null);
			}
			
			if(pJsonHelper.ContainsKey("item_type")){
				Type = pJsonHelper.GetString("item_type", null);
			}
			
			if(pJsonHelper.ContainsKey("quantity")){
				Quantity = pJsonHelper.GetInt("quantity", -1);
			}

			if(pJsonHelper.ContainsKey("level")){
				Level = pJsonHelper.GetInt("level", -1);
			}
		}
	}
}
