/*
 * Sets up asset bundle loading from a server URL and loads assets from the "books" bundle. When
 * server data has been downloaded, one initialization attempt builds the URL from game settings,
 * points AssetBundleManager at it and loads its manifest; success against an http URL sets a
 * static ready flag. The book and background loaders return null until that flag is set, and the
 * remaining static helpers report or clear the local bundle cache.
 */
using Solmevio.AssetBundles;
using Solmevio.Patterns;
using Solmevio.Trigger;
using System;
using System.Collections;
using UnityEngine;

namespace Pooks
{
	public class GameAssetBundles : SingletonComponent<GameAssetBundles>
	{
		protected static bool m_bReady;
		protected bool m_bIsInitializing;
		protected void Start()
		{
			RenrenorTriggerManager.AddEvent(RenrenorWebServiceEvents.OnServerDataDownloaded.ToString(), pEvent => this.StartInitializations(false), 1);
		}
		public Coroutine StartInitializations(bool bAutoRetry)
		{
			return base.StartCoroutine(this.StartInitializationsCoroutine(bAutoRetry));
		}
		public IEnumerator StartInitializationsCoroutine(bool bAutoRetry)
		{
			this.m_bIsInitializing = true;
			string sUrl = null;
			bool bReady = false;
			// Each pass reloads the manifest; on failure it waits 5 seconds and clears the manager
			// before either retrying or, without auto-retry, giving up.
			while (true)
			{
				sUrl = GameAssetBundles.GetAssetbundleDownloadUrl();
				yield return base.StartCoroutine(this.Initialize(sUrl));
				if (!AssetBundleManager.HasLoadedManifest())
				{
					yield return new WaitForSeconds(5f);
					Debug.Log("Error on download. please check connection and retry.");
					AssetBundleManager.Clear();
				}
				else
				{
					// A loaded manifest counts as ready only for a URL starting with "http";
					// otherwise the loop repeats when auto-retry is on.
					if (sUrl.StartsWith("http"))
					{
						bReady = true;
						break;
					}
				}
				if (!bAutoRetry)
				{
					break;
				}
			}
			if (bReady)
			{
				GameAssetBundles.m_bReady = bReady;
			}
			this.m_bIsInitializing = false;
			yield break;
		}
		public bool IsInitializing()
		{
			return this.m_bIsInitializing;
		}
		protected IEnumerator Initialize(string sServerUrl)
		{
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
			bool bDownload = true;
			if (bDownload)
			{
				string sUrl = sServerUrl;
				// A trailing slash is appended when missing so bundle names can follow the base
				// URL directly.
				if (!sUrl.EndsWith("/"))
				{
					sUrl += "/";
				}
				AssetBundleManager.SetSourceAssetBundleURL(sUrl);
			}
			else
			{
				AssetBundleManager.SetDevelopmentAssetBundleServer();
			}
			AssetBundleLoadManifestOperation pRequest = AssetBundleManager.Initialize();
			if (pRequest != null)
			{
				yield return base.StartCoroutine(pRequest);
			}
			yield break;
		}
		public static void Preload(string sAssetBundle)
		{
			string sError;
			LoadedAssetBundle loadedAssetBundle = AssetBundleManager.GetLoadedAssetBundle(sAssetBundle, out sError);
			if (string.IsNullOrEmpty(sError))
			{
				if (loadedAssetBundle != null)
				{
					// Queues an asynchronous GameObject load for each asset in an already loaded
					// bundle; the returned operations are not kept.
					string[] allAssetNames = loadedAssetBundle.m_AssetBundle.GetAllAssetNames();
					for (int i = 0; i < allAssetNames.Length; i++)
					{
						string assetName = allAssetNames[i];
						AssetBundleManager.LoadAssetAsync(sAssetBundle, assetName, typeof(GameObject));
					}
				}
			}
			else
			{
				Debug.LogError("error on preload: " + sError);
			}
		}
		public static AssetBundleLoadAssetOperation LoadAsyncBook(string sAsset)
		{
			AssetBundleLoadAssetOperation result = null;
			if (GameAssetBundles.m_bReady)
			{
				result = AssetBundleManager.LoadAssetAsync("books", sAsset, typeof(GameObject));
			}
			else
			{
				Debug.Log("not initialized.");
			}
			return result;
		}
		public static AssetBundleLoadAssetOperation LoadAsyncBackground(int iId)
		{
			string sAsset = "Background_Event_" + iId;
			return GameAssetBundles.LoadAsyncBook(sAsset);
		}
		public static GameObject LoadBook(string sAssetName)
		{
			GameObject result = null;
			AssetBundleLoadAssetOperation assetBundleLoadAssetOperation = GameAssetBundles.LoadAsyncBook(sAssetName);
			if (assetBundleLoadAssetOperation != null)
			{
				// Update is called once directly instead of yielding on the operation, so the
				// asset is read in the same call.
				assetBundleLoadAssetOperation.Update();
				result = assetBundleLoadAssetOperation.GetAsset<GameObject>();
			}
			return result;
		}
		public static GameObject LoadBackground(int iId)
		{
			string sAssetName = "Background_Event_" + iId;
			GameObject result = GameAssetBundles.LoadBook(sAssetName);
			return result;
		}
		public static bool IsReady()
		{
			return GameAssetBundles.m_bReady;
		}
		public static string GetAssetbundleDownloadUrl()
		{
			string assetBundlesServer = SingletonClass<GameManager>.Instance.GameDefs.GetAssetBundlesServer();
			// The literal setting "WebServer" means the URL comes from the web service; in both
			// cases "%version%" is replaced by "2".
			if (assetBundlesServer == "WebServer")
			{
				assetBundlesServer = GameWebService.GetInstance().GetAssetbundleDownloadUrl("2");
			}
			assetBundlesServer = assetBundlesServer.Replace("%version%", "2");
			return assetBundlesServer;
		}
		public static string BytesToString(long byteCount)
		{
			string[] vUnits = new string[]
			{
				"B",
				"KB",
				"MB",
				"GB",
				"TB",
				"PB",
				"EB"
			};
			// Zero is handled first because the logarithm of 0 is undefined.
			if (byteCount == 0L)
			{
				return "0" + vUnits[0];
			}
			long lBytes = Math.Abs(byteCount);
			// Example: 1536 bytes gives floor(log1024 1536) = 1, so 1536 / 1024 = 1.5 and the
			// result is "1.5KB"; -2048 gives "-2KB".
			int iUnit = Convert.ToInt32(Math.Floor(Math.Log(lBytes, 1024.0)));
			double dAmount = Math.Round(lBytes / Math.Pow(1024.0, iUnit), 1);
			return Math.Sign(byteCount) * dAmount + vUnits[iUnit];
		}
		public static string GetDownloadSize()
		{
			return GameAssetBundles.BytesToString(Caching.spaceOccupied);
		}
		/// <summary>
		/// Unloads the books bundle before cleaning the cache and returns whether Caching reports
		/// that the clean succeeded.
		/// </summary>
		public static bool ClearDownloaded()
		{
			AssetBundleManager.UnloadAssetBundle("books");
			return Caching.CleanCache();
		}
	}
}
