/*
 * Builds the store configuration from two downloaded XML files. ShoppingInfo items, except those
 * priced in ads, are first turned into product bodies keyed by their product_name attribute.
 * IAPInfo products are then matched to those bodies by their name attribute, combined with the IAP
 * identifier, type and optional product type, and grouped by type in the config's product
 * dictionary. The purchase validator is taken from the store's child components, and two Dump
 * overloads log product dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;
using Solmevio.Store;
using Solmevio.Patterns;
using System;
using Solmevio.Utils.Extensions;

public class RenrenorStoreConfigHelper
{
    /// <summary>
    /// Returns null when either file is missing or empty; otherwise a config holding only products
    /// present in both files. A missing attribute makes Attribute return null, so reading its Value
    /// throws.
    /// </summary>
    public static RenrenorStoreConfig GenerateRenrenorStoreConfig()
    {
        RenrenorStoreConfig storeConfig = new RenrenorStoreConfig();

        Dictionary<string, RenrenorStoreProduct> productsFromShoppingInfo = new Dictionary<string, RenrenorStoreProduct>();

        string strShoppingInfo = GameDataDownloader.GetInstance().GetFile (GameDataDownloader.FILES.ShoppingInfo);
        string strIAPInfo = GameDataDownloader.GetInstance().GetFile (GameDataDownloader.FILES.IAPInfo);

        if (string.IsNullOrEmpty (strShoppingInfo) || string.IsNullOrEmpty (strIAPInfo)) {
            Debug.LogError("---------------------------------");
            Debug.LogError("shopping info or IAP info is null");
            return null;
        }

        var shoppingRoot = XDocument.Parse (strShoppingInfo).Element ("ShoppingInfo").Elements ("item");
        foreach (var xelem in shoppingRoot) {
            string strCurrency = xelem.Attribute ("currency").Value;
            // Items priced in ads never reach the dictionary, so any IAP entry naming one is
            // logged as missing below.
            if( strCurrency == SHOP_ITEM_CURRENCY.ADS.ToString()) continue;

            string strItemName= xelem.Attribute ("item_name").Value;
            string strItemType = xelem.Attribute ("item_type").Value;
            string strItemClass = xelem.Attribute ("item_class").Value;
            string strPrice = xelem.Attribute ("price").Value;
            string strQuantity = xelem.Attribute ("quantity").Value;
            string strTransaction = xelem.Attribute ("transaction").Value;
            string strData = xelem.Attribute ("data").Value;

            // The symbol is fixed to a dollar sign, so a price of "0.99" yields the display string
            // "$0.99" whatever the store's locale.
            string currencyCode = "$";
            string currencySymbol = currencyCode + strPrice;

            string productIDAndroid = xelem.Attribute ("product_name").Value;

            RenrenorStoreProduct product = new RenrenorStoreProduct();
            product.SetProductBody (strItemName, string.Empty, strPrice, currencyCode, strCurrency, currencySymbol);
            // Only quantity is converted with ToInt; the other extra values stay as raw attribute
            // strings.
            product.ExtraData.Add("quantity", strQuantity.ToInt());
            product.ExtraData.Add("transaction", strTransaction);
            product.ExtraData.Add ("data", strData);
            product.ExtraData.Add ("item_type", strItemType);
            product.ExtraData.Add ("item_class", strItemClass);

            // Dictionary.Add throws on a second item with the same product_name, which aborts the
            // whole generation.
            productsFromShoppingInfo.Add(productIDAndroid, product);
        }

        var iapRoot = XDocument.Parse (strIAPInfo).Element ("IAPInfo").Elements ("Product");
        foreach (var xelem in iapRoot) {
            string strName = xelem.Attribute ("name").Value;
            // IAP entries with no matching shopping item are logged and dropped rather than
            // failing the build.
            if( !productsFromShoppingInfo.ContainsKey(strName)) {
                Debug.LogError ("key not found: \""+strName+"\", must define/remove somewehere. check ShoppingInfo.xml or IAPInfo.xml");
                continue;
            }

            string strIdentifier = xelem.Attribute ("identifier").Value;
            string strType = xelem.Attribute ("type").Value;

			// productType is optional: if it is absent or empty the type stays NothingSpecial,
			// otherwise the text is parsed as an enum name.
			string strProductType = (xelem.Attribute ("productType") != null ? xelem.Attribute ("productType").Value : null);
			RenrenorProductType productType =  RenrenorProductType.NothingSpecial;
			if( !string.IsNullOrEmpty( strProductType)) {
				productType = strProductType.ParseEnum<RenrenorProductType>();
			}

            if (productsFromShoppingInfo.ContainsKey (strName)) {
                RenrenorStoreProduct productBody = productsFromShoppingInfo [strName];
                RenrenorStoreProduct product = new RenrenorStoreProduct();
				// The header comes from the IAP entry and the extra data from the shopping item,
				// while the body values are copied across from the shopping-item product.
				product.SetProductHeader (strName, strType, strIdentifier, productType, productBody.ExtraData);
                product.SetProductBody (productBody.Title, productBody.Description, productBody.Price, productBody.CurrencySymbol, productBody.CurrencyCode, productBody.FormattedPrice);

                // Products are grouped by the IAP type attribute, and each group's list is created
                // with its first product.
                if( !storeConfig.ProductDictionary.ContainsKey(strType) )
                {
                    storeConfig.ProductDictionary.Add(strType, new List<RenrenorStoreProduct>() );
                }
                storeConfig.ProductDictionary[strType].Add(product);
            }
        }

        // setup purchase validator.
		RenrenorUnityIAPPurchaseValidator purchaseValidator = RenrenorDirect.Store.GetComponentInChildren<RenrenorUnityIAPPurchaseValidator>();
		// GetComponentInChildren yields null when the store has no such validator, in which case
		// the config carries none.
		storeConfig.PurchaseValidator = purchaseValidator;

        return storeConfig;
    }

    /// <summary>
    /// Builds a single string with one "Key: product" line per entry and logs it once.
    /// </summary>
    static void Dump(Dictionary<string, RenrenorStoreProduct> pDict)
    {
        string strDump = "dump:";
        foreach (var entry in pDict)
        {
            strDump += entry.Key + ": " + entry.Value.ToString() + "\n";
        }
        Debug.Log(strDump);
    }

    /// <summary>
    /// Logs an error-level header, then one message per type listing that type's products one per
    /// line.
    /// </summary>
    static void Dump(Dictionary<string, List<RenrenorStoreProduct>> pDict)
    {
        Debug.LogError("dumping products:");
        foreach (var entry in pDict)
        {
            string strDump = entry.Key + ": ";
            foreach (var product in entry.Value)
            {
                strDump += product.ToString() + "\n";
            }
            Debug.Log(strDump);
        }
    }
}
