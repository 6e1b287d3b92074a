/// <summary>
/// What a shop item is paid with; items paid by watching ads have no store product.
/// </summary>
public enum SHOP_ITEM_CURRENCY
{
	ADS
}
