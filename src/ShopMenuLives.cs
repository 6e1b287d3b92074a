/*
 * Fills the lives shop with energy products. SetupShop fetches the POOKS_ENERGY_ID list and calls
 * SetShopItems only when that list is non-empty. SetShopItems gives the last slot to a product
 * whose identifier contains "life.unlimited", then fills the remaining slots with the other
 * products in ascending "quantity" order.
 */
using System.Collections.Generic;
using System.Linq;
using Solmevio.Store;
using Solmevio.Trigger;

public class ShopMenuLives : ShopMenu
{
	protected override void SetupShop()
	{
		List<RenrenorStoreProduct> lives = GetItemsList(POOKS_ENERGY_ID);
		
		if (lives != null && lives.Count > 0)
		{
			ShowItems(true);
			SetShopItems(lives);
		}
	}
	
	protected override void TriggerAnalyticsEvent()
	{
		string screen = Screens.Instance.ActualScreen.ToString().toTitleCase();
		PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnEnergyStoreOpened, screen);
	}
	
	public override void SetShopItems(List<RenrenorStoreProduct> vProducts)
	{
		RenrenorStoreProduct unlimited = CustomSetItem(vProducts, "life.unlimited", m_pShopItems[m_pShopItems.Length - 1]);
		if (unlimited != null)
		{
			// This removes the product from the caller's list object, so it is not placed a second
			// time in the loop below.
			vProducts.Remove(unlimited);
		}
		
		vProducts = vProducts.OrderBy(x => x["quantity"]).ToList();
		
		// One slot is held back when the unlimited product took the last one. With 4 slots, at
		// most 3 other products fill slots 0 to 2.
		for (int i = 0; i < vProducts.Count && i < m_pShopItems.Length - (unlimited != null ? 1 : 0); i++)
		{
			CustomSetItem(vProducts[i], m_pShopItems[i]);
		}
	}
	
	private bool CustomSetItem(RenrenorStoreProduct pProduct, ShopItem pSlot)
	{
		if (pProduct == null) return false;
		
		string sProductId = (string)pProduct["item_type"];
		if (sProductId == POOKS_ENERGY_ID && pSlot != null && pSlot.gameObject != null)
		{	
			pSlot.gameObject.SetActive(true);
			pSlot.ShopItemName = pProduct.Name;
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Returns the first product whose identifier contains sIdentifier and whose "item_type"
	/// matches, after placing it in pSlot. Returns null when none matches.
	/// </summary>
	private RenrenorStoreProduct CustomSetItem(List<RenrenorStoreProduct> vProducts, string sIdentifier, ShopItem pSlot)
	{
		foreach (RenrenorStoreProduct item in vProducts)
		{
			if (item.ProductIdentifier.Contains(sIdentifier) && CustomSetItem(item, pSlot))
			{
				return item;
			}
		}
		
		return null;
	}
	
	protected override void PauseGame(bool bPause) {}
}
