/// <summary>
/// One analytics backend: it reports readiness and enablement, takes events with or without a
/// RenrenorAnalyticsEventType, and records purchases with receipt and error fields.
/// </summary>
public interface IRenrenorAnalyticImplementation
{
    bool IsInitialized();

    bool IsEnabled();

    void RegisterEvent(params object[] vParams);

    void RegisterEvent(RenrenorAnalyticsEventType eType, params object[] vParams);

    void RegisterPurchase(string sCurrency, int iAmount, string sItemType, string sItemId, string sCartType, string sReceipt, string sSignature, string sDeveloperPayload, string sPurchaseError);
}
