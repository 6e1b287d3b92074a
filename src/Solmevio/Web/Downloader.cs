using System.Collections;
using UnityEngine;

namespace Solmevio.Web
{
    /// <summary>
    /// Fetches one object's url with the engine's WWW and hands the result to it.
    /// </summary>
    public class Downloader
    {
        private IObjectToLoad m_pObject;
        private WWW m_pWWW;
        private string m_sError;
        private bool m_bCancelled;

        public Downloader(IObjectToLoad pObject)
        {
            m_pObject = pObject;
        }

        /// <summary>
        /// The error of the request, null while loading or after a success.
        /// </summary>
        public string GetError()
        {
            return m_sError;
        }

        public float GetProgress()
        {
            return m_pWWW != null ? m_pWWW.progress : 0f;
        }

        internal bool IsLoading()
        {
            return m_pWWW != null && !m_pWWW.isDone && !m_bCancelled;
        }

        /// <summary>
        /// The request still runs to its end, but its result is dropped.
        /// </summary>
        internal void Cancel()
        {
            m_bCancelled = true;
            UtilityWWW.RemoveFromList(m_pObject);
        }

        internal IEnumerator Load()
        {
            m_pObject.OnLoadStart();

            m_pWWW = new WWW(m_pObject.m_sUrl);
            yield return m_pWWW;

            if (m_bCancelled)
            {
                yield break;
            }

            if (!string.IsNullOrEmpty(m_pWWW.error))
            {
                m_sError = m_pWWW.error;
                UtilityWWW.OnLoadFinished(m_pObject, null, false);
                m_pObject.OnLoadError(m_sError);
            }
            else
            {
                object pValue = m_pObject.GetWWWValue(m_pWWW);
                UtilityWWW.OnLoadFinished(m_pObject, pValue, true);
                m_pObject.OnLoadDone(pValue);
            }
        }
    }
}
