/*
 * Base for a value fetched through UtilityWWW. StartDownload passes the object to
 * UtilityWWW.AddToList, which either hands over a kept value through OnLoadCached or makes a
 * Downloader, stores it with SetLoader and starts it. That Downloader then calls OnLoadStart and
 * later OnLoadDone or OnLoadError. Each of these hooks sets m_eLoadState, which GetProgress reads,
 * and all but OnLoadStart run the callback. Subclasses turn the finished request into the value in
 * GetWWWValue.
 */
using UnityEngine;

namespace Solmevio.Web
{
    /// <summary>
    /// A value to download from a url. When it arrives, or comes from the cache, it is kept as
    /// the target and the callback runs; an error also runs the callback.
    /// </summary>
    public abstract class ObjectToDownloadBase : IObjectToLoad
    {
        protected object m_pValue;
        protected UtilityWWW.LOAD_STATE m_eLoadState = UtilityWWW.LOAD_STATE.NONE;
        protected Downloader m_pLoader;
        /// <summary>
        /// Counts OnLoadStart calls, so starting again after a cancel adds one for each new
        /// request.
        /// </summary>
        protected int m_iAttempts;

        public string m_sUrl { get; set; }

        public UtilityWWW.Callback m_Callback { get; set; }

        /// <summary>
        /// When true, AddToList looks for a kept value of the same type and url, and a successful
        /// download is kept for later objects.
        /// </summary>
        public virtual bool bUseCache
        {
            get { return true; }
        }

        protected ObjectToDownloadBase(UtilityWWW.Callback pCallback, string sUrl)
        {
            m_Callback = pCallback;
            m_sUrl = sUrl;
        }

        public object GetTarget()
        {
            return m_pValue;
        }

        public UtilityWWW.ADD_RESULT StartDownload()
        {
            return UtilityWWW.AddToList(this);
        }

        /// <summary>
        /// Only a request still running is cancelled; before the loader exists, or once it has
        /// finished, this returns false. The state goes back to NONE, so progress reads 0 and
        /// StartDownload can add the object again.
        /// </summary>
        public bool CancelDownload()
        {
            if (m_pLoader != null && m_pLoader.IsLoading())
            {
                m_pLoader.Cancel();
                m_eLoadState = UtilityWWW.LOAD_STATE.NONE;
                return true;
            }
            return false;
        }

        public abstract object GetWWWValue(WWW wwwObject);

        public virtual bool IsLoadable()
        {
            return !string.IsNullOrEmpty(m_sUrl);
        }

        public virtual void OnLoadStart()
        {
            m_iAttempts++;
            m_eLoadState = UtilityWWW.LOAD_STATE.LOADING;
        }

        public virtual void OnLoadDone(object obj)
        {
            m_pValue = obj;
            m_eLoadState = UtilityWWW.LOAD_STATE.SUCCESS;
            ExecuteCallback();
        }

        public virtual void OnLoadError(string sError)
        {
            // m_pValue is left as it was, so GetTarget still gives any earlier value.
            m_eLoadState = UtilityWWW.LOAD_STATE.ERROR;
            ExecuteCallback();
        }

        /// <summary>
        /// Takes a value kept from an earlier download of the same url.
        /// </summary>
        internal virtual void OnLoadCached(object obj)
        {
            m_pValue = obj;
            m_eLoadState = UtilityWWW.LOAD_STATE.CACHED;
            ExecuteCallback();
        }

        public virtual void ApplyContentValue(object value)
        {
            m_pValue = value;
        }

        public virtual bool IsValidValue(object value)
        {
            return value != null;
        }

        public UtilityWWW.LOAD_STATE GetLoadState()
        {
            return m_eLoadState;
        }

        /// <summary>
        /// 1 once loaded, the request's progress while loading, 0 otherwise.
        /// </summary>
        public float GetProgress()
        {
            switch (m_eLoadState)
            {
                case UtilityWWW.LOAD_STATE.LOADING:
                    return m_pLoader != null ? m_pLoader.GetProgress() : 0f;
                case UtilityWWW.LOAD_STATE.NONE:
                case UtilityWWW.LOAD_STATE.ERROR:
                    return 0f;
                // SUCCESS, CACHED, DECODED and DECODED_AND_COPIED all count as loaded.
                default:
                    return 1f;
            }
        }

        public void SetLoader(Downloader loader)
        {
            m_pLoader = loader;
        }

        public Downloader GetLoader()
        {
            return m_pLoader;
        }

        public int GetAttemptCount()
        {
            return m_iAttempts;
        }

        public void ExecuteCallback()
        {
            if (m_Callback != null)
            {
                m_Callback(this);
            }
        }
    }
}
