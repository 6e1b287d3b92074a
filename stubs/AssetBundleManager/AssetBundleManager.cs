// Stand-in for the AssetBundleManager sample library (namespace as its callers import it; outside library, not available here): there are no asset bundles, so every operation finishes with no manifest and no asset.
using System;
using System.Collections;
using UnityEngine;

namespace Solmevio.AssetBundles
{
    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
    }

    /// <summary>
    /// An operation that a coroutine can wait on; all of them here are finished from the start.
    /// </summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return false;
        }

        public void Reset()
        {
        }
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
    }

    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        /// <summary>
        /// False: there is nothing more to load.
        /// </summary>
        public bool Update()
        {
            return false;
        }

        public T GetAsset<T>() where T : UnityEngine.Object
        {
            return null;
        }
    }

    public static class AssetBundleManager
    {
        /// <summary>
        /// Where bundles would come from; none is ever fetched here.
        /// </summary>
        public static void SetSourceAssetBundleURL(string absolutePath)
        {
        }

        public static void SetDevelopmentAssetBundleServer()
        {
        }

        public static AssetBundleLoadManifestOperation Initialize()
        {
            return new AssetBundleLoadManifestOperation();
        }

        public static bool HasLoadedManifest()
        {
            return false;
        }

        public static void Clear()
        {
        }

        /// <summary>
        /// No bundle is ever loaded: null, and no error.
        /// </summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            error = null;
            return null;
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            return new AssetBundleLoadAssetOperation();
        }

        public static void UnloadAssetBundle(string assetBundleName)
        {
        }
    }
}
