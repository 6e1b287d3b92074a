/*
 * Holds two trigger-name constants, one for purchase success and one for purchase failure; the
 * class has no behaviour.
 */
using UnityEngine;

[DefineInFileAttribute("Soomla Shop Manager")]
public class ShopManagerDeprecated : Solmevio.Patterns.SingletonComponent<ShopManagerDeprecated>
{
    public const string TRIGGER_ON_PURCHASE_SUCCESS = "OnPurchaseSuccess";
    public const string TRIGGER_ON_PURCHASE_FAIL = "OnPurchaseFail";
}
