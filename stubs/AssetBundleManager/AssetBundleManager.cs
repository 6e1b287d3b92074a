// Stand-in for the AssetBundleManager sample library (namespace as its callers import it; outside library, not available
// here): loads the manifest and the bundles over HTTP from the URL the game gives it. The manifest is the file named
// after the platform (e.g. "Android"), text: the name of each bundle, one a line; Initialize loads it and then every
// bundle it names (the file of the bundle's name, through the engine's cache for the version the game asks for: the last
// folder of its URL, e.g. .../2/; read by the engine's AssetBundle.LoadFromMemory).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solmevio.AssetBundles
{
    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
        }
    }

    /// <summary>
    /// An operation that a coroutine can wait on: it runs while Update says there is more to load.
    /// </summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return Update();
        }

        public void Reset()
        {
        }

        public abstract bool Update();
    }

    /// <summary>
    /// Loads the manifest, then the bundles it names.
    /// </summary>
    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
        private WWW m_pDownload;

        public AssetBundleLoadManifestOperation(string sUrl)
        {
            m_pDownload = new WWW(sUrl);
        }

        public override bool Update()
        {
            if (m_pDownload != null)
            {
                if (!m_pDownload.isDone)
                {
                    return true;
                }
                if (m_pDownload.error != null)
                {
                    Debug.LogError("Error downloading the asset bundle manifest " + m_pDownload.url + ": " + m_pDownload.error);
                    m_pDownload = null;
                    return false;
                }
                string[] vBundles = m_pDownload.text.Replace("\r", string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                m_pDownload = null;
                AssetBundleManager.SetManifest(vBundles);
            }
            return AssetBundleManager.UpdateDownloads();
        }
    }

    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        private readonly string m_sAssetBundleName;
        private readonly string m_sAssetName;
        private readonly Type m_pType;
        private UnityEngine.Object m_pAsset;

        public AssetBundleLoadAssetOperation(string sAssetBundleName, string sAssetName, Type pType)
        {
            m_sAssetBundleName = sAssetBundleName;
            m_sAssetName = sAssetName;
            m_pType = pType;
        }

        /// <summary>
        /// True while the bundle is still downloading; once it is in, the asset is read from it.
        /// </summary>
        public override bool Update()
        {
            if (AssetBundleManager.UpdateDownloads(m_sAssetBundleName))
            {
                return true;
            }
            string sError;
            LoadedAssetBundle pBundle = AssetBundleManager.GetLoadedAssetBundle(m_sAssetBundleName, out sError);
            if (pBundle != null && m_pAsset == null)
            {
                m_pAsset = pBundle.m_AssetBundle.LoadAsset(m_sAssetName, m_pType);
            }
            return false;
        }

        public T GetAsset<T>() where T : UnityEngine.Object
        {
            return m_pAsset as T;
        }
    }

    public static class AssetBundleManager
    {
        private static string s_sBaseDownloadingUrl;
        private static int s_iVersion;
        private static string[] s_vManifest;
        private static readonly Dictionary<string, LoadedAssetBundle> s_dLoaded = new Dictionary<string, LoadedAssetBundle>();
        private static readonly Dictionary<string, WWW> s_dDownloading = new Dictionary<string, WWW>();
        private static readonly Dictionary<string, string> s_dErrors = new Dictionary<string, string>();

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            s_sBaseDownloadingUrl = absolutePath;
            int.TryParse(System.IO.Path.GetFileName(absolutePath.TrimEnd('/')), out s_iVersion);
        }

        /// <summary>
        /// No local development server here: there is nothing to point at.
        /// </summary>
        public static void SetDevelopmentAssetBundleServer()
        {
        }

        public static AssetBundleLoadManifestOperation Initialize()
        {
            return new AssetBundleLoadManifestOperation(s_sBaseDownloadingUrl + Application.platform.ToString());
        }

        public static bool HasLoadedManifest()
        {
            return s_vManifest != null;
        }

        /// <summary>
        /// Forgets the manifest and every bundle, loaded or loading.
        /// </summary>
        public static void Clear()
        {
            s_vManifest = null;
            s_dLoaded.Clear();
            s_dDownloading.Clear();
            s_dErrors.Clear();
        }

        /// <summary>
        /// The bundle once it is in; null while it loads or when it failed (then with the error).
        /// </summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            s_dErrors.TryGetValue(assetBundleName, out error);
            LoadedAssetBundle pBundle;
            s_dLoaded.TryGetValue(assetBundleName, out pBundle);
            return pBundle;
        }

        /// <summary>
        /// Loads the bundle first if the manifest names it and it is not in yet.
        /// </summary>
        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            if (s_vManifest == null)
            {
                Debug.LogError("No asset bundle manifest is loaded: Initialize first.");
            }
            else
            {
                LoadAssetBundle(assetBundleName);
            }
            return new AssetBundleLoadAssetOperation(assetBundleName, assetName, type);
        }

        public static void UnloadAssetBundle(string assetBundleName)
        {
            s_dLoaded.Remove(assetBundleName);
        }

        internal static void SetManifest(string[] vBundles)
        {
            s_vManifest = vBundles;
            foreach (string sBundle in vBundles)
            {
                LoadAssetBundle(sBundle);
            }
        }

        private static void LoadAssetBundle(string sBundle)
        {
            if (Array.IndexOf(s_vManifest, sBundle) < 0)
            {
                s_dErrors[sBundle] = "The manifest names no asset bundle " + sBundle + ".";
            }
            else if (!s_dLoaded.ContainsKey(sBundle) && !s_dDownloading.ContainsKey(sBundle))
            {
                s_dErrors.Remove(sBundle);
                s_dDownloading[sBundle] = WWW.LoadFromCacheOrDownload(s_sBaseDownloadingUrl + sBundle, s_iVersion);
            }
        }

        /// <summary>
        /// Takes in the bundles whose download ended; true while that bundle (any, with none given) still downloads.
        /// </summary>
        internal static bool UpdateDownloads(string sBundle = null)
        {
            foreach (KeyValuePair<string, WWW> pDownload in new List<KeyValuePair<string, WWW>>(s_dDownloading))
            {
                if (pDownload.Value.isDone)
                {
                    s_dDownloading.Remove(pDownload.Key);
                    AssetBundle pBundle = pDownload.Value.error == null ? AssetBundle.LoadFromMemory(pDownload.Value.bytes) : null;
                    if (pBundle != null)
                    {
                        s_dLoaded[pDownload.Key] = new LoadedAssetBundle(pBundle);
                    }
                    else
                    {
                        s_dErrors[pDownload.Key] = "Error loading the asset bundle " + pDownload.Key + " from " + pDownload.Value.url + ": " + pDownload.Value.error;
                    }
                }
            }
            return sBundle == null ? s_dDownloading.Count > 0 : s_dDownloading.ContainsKey(sBundle);
        }
    }
}
