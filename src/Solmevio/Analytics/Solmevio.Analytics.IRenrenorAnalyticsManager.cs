/*
 * Registers IRenrenorAnalyticImplementation backends and takes events and purchases, with settable
 * switches for enabled and debug modes.
 */
namespace Solmevio.Analytics
{
    public interface IRenrenorAnalyticsManager
    {
        void AddAnalyticSystem(IRenrenorAnalyticImplementation pImplem);

        bool DebugEnabled
        {
            get;
            set;
        }

        bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// RegisterEvent(RenrenorAnalyticsEventType.Business, x) binds here because the enum
        /// matches eType exactly; RegisterEvent("name") goes to the untyped overload instead.
        /// </summary>
        void RegisterEvent(RenrenorAnalyticsEventType eType, params object[] vParams);

        void RegisterEvent(params object[] vParams);

        /// <summary>
        /// The parameter order matches IRenrenorAnalyticImplementation.RegisterPurchase, so calls
        /// can be passed straight through.
        /// </summary>
        void RegisterPurchase(string sCurrency, int iAmount, string sItemType, string sItemId, string sCartType, string sReceipt, string sSignature, string sDeveloperPayload, string sPurchaseError);
    }
}
