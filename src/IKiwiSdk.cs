/// <summary>
/// Receives results from a native purchase and subscription layer. Most handlers take a JSON
/// string, but OnFindCarrierInfo takes an object. Purchase, number verification and restore
/// outcomes arrive as Success and Failure pairs.
/// </summary>
public interface IKiwiSdk
{
    void OnGetKiwiUserInfo(string sJsonInfo);

    void OnGetKiwiSubscriptions(string sJsonSkus);

    void OnKiwiPurchaseResponse(string sJsonResult);

    void OnHermesPurchaseResponse(string sJsonResult);

    void OnConfirmPincodeResponse(string sJsonResult);

    void OnSubscriptionRestoreResponse(string sJsonResult);

    void OnFindCarrierInfo(object sJsonResult);

    void RestoreAppStoreSubscriptionSuccess(string subscriptions);

    void RestoreAppStoreSubscriptionFailure(string error);

    void PurchaseProductSuccess();

    void PurchaseProductFailure(string errorCode);

    void VerifyNumberSuccess();

    void VerifyNumberFailure(string errorCode);

    void RestoreCarrierSubscriptionSuccess(string subscriptionCodes);

    void RestoreCarrierSubscriptionFailure(string sErrorCode);
}
