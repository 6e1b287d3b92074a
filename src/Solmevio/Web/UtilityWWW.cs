using System;
using System.Collections.Generic;
using Solmevio.Utils;

namespace Solmevio.Web
{
    /// <summary>
    /// Download list: each object added is fetched by its own Downloader with the engine's WWW,
    /// and its value is handed to it when it arrives. Values of objects that use the cache are kept
    /// by type and url, and an object asking for a kept value gets it at once.
    /// </summary>
    public static class UtilityWWW
    {
        public enum LOAD_STATE
        {
            NONE,
            LOADING,
            SUCCESS,
            CACHED,
            ERROR,
            // A value decoded from the download and applied to its target.
            DECODED,
            // A value decoded earlier, applied to this target from the cache.
            DECODED_AND_COPIED
        }

        public enum ADD_RESULT
        {
            ADDED,
            ALREADY_IN_LIST,
            ALREADY_DOWNLOADED,
            NOT_LOADABLE
        }

        public delegate void Callback(IObjectToLoad loadedObj);

        private static List<IObjectToLoad> m_lLoading = new List<IObjectToLoad>();
        private static Dictionary<Type, Dictionary<string, object>> m_dCache = new Dictionary<Type, Dictionary<string, object>>();

        public static ADD_RESULT AddToList(IObjectToLoad pObject)
        {
            if (pObject == null || !pObject.IsLoadable())
            {
                return ADD_RESULT.NOT_LOADABLE;
            }

            if (m_lLoading.Contains(pObject))
            {
                return ADD_RESULT.ALREADY_IN_LIST;
            }

            object pCached;
            ObjectToDownloadBase pBase = pObject as ObjectToDownloadBase;
            if (pObject.bUseCache && pBase != null && TryGetCached(pObject.GetType(), pObject.m_sUrl, out pCached))
            {
                pBase.OnLoadCached(pCached);
                return ADD_RESULT.ALREADY_DOWNLOADED;
            }

            Downloader pDownloader = new Downloader(pObject);
            pObject.SetLoader(pDownloader);
            m_lLoading.Add(pObject);
            // Started now, so the object is loading when this returns.
            Scheduler.ExecuteInstant(pDownloader.Load());
            return ADD_RESULT.ADDED;
        }

        /// <summary>
        /// Forgets the kept values of objects of type T.
        /// </summary>
        public static void ClearCache<T>() where T : IObjectToLoad
        {
            m_dCache.Remove(typeof(T));
        }

        internal static void OnLoadFinished(IObjectToLoad pObject, object pValue, bool bSuccess)
        {
            m_lLoading.Remove(pObject);

            if (bSuccess && pObject.bUseCache)
            {
                Dictionary<string, object> dValues;
                if (!m_dCache.TryGetValue(pObject.GetType(), out dValues))
                {
                    dValues = new Dictionary<string, object>();
                    m_dCache.Add(pObject.GetType(), dValues);
                }
                dValues[pObject.m_sUrl] = pValue;
            }
        }

        internal static void RemoveFromList(IObjectToLoad pObject)
        {
            m_lLoading.Remove(pObject);
        }

        private static bool TryGetCached(Type pType, string sUrl, out object pValue)
        {
            pValue = null;
            Dictionary<string, object> dValues;
            return m_dCache.TryGetValue(pType, out dValues) && dValues.TryGetValue(sUrl, out pValue);
        }
    }
}
