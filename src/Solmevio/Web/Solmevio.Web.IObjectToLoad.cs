/*
 * Download target: it holds a URL, a callback and a loader, starts or cancels its download, turns
 * the WWW result into a value, checks and applies that value, and reports its load state and
 * attempt count.
 */
namespace Solmevio.Web
{
    public interface IObjectToLoad
    {
        object GetTarget();

        string m_sUrl
        {
            get;
            set;
        }

        UtilityWWW.Callback m_Callback
        {
            get;
            set;
        }

        UtilityWWW.ADD_RESULT StartDownload();

        bool CancelDownload();

        bool bUseCache
        {
            get;
        }

        object GetWWWValue(UnityEngine.WWW wwwObject);

        bool IsLoadable();

        void OnLoadStart();

        void OnLoadDone(object obj);

        void OnLoadError(string sError);

        void ApplyContentValue(object value);

        bool IsValidValue(object value);

        UtilityWWW.LOAD_STATE GetLoadState();

        void SetLoader(Downloader loader);

        Downloader GetLoader();

        int GetAttemptCount();
    }
}
