/*
 * Fetches configuration files from a server, validates them, caches them as local .dat files and
 * serves their text, falling back to Resources text assets. Server use is decided once by whether
 * an active "GameDataDownloader" scene object exists. SetFileChangeDate must run first: it builds
 * m_pDynamicFile from the FILES enum and marks an entry saved when its stored change date matches
 * the server's. InitDownloadCoroutine then loads saved files from disk and downloads the rest in
 * descending priority tiers, saving a tier once all started downloads succeed. GetFile serves the
 * in-memory data once IsReady holds.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Xml;
using System.Reflection;
using System.Collections.Generic;
using System;
using Solmevio;
using Solmevio.Utils;
using Solmevio.Web;
using Solmevio.Utils.Extensions.Reflection;
using Solmevio.JSON;

public class GameDataDownloader : IConfigFileFetcher
{
	
	private const string RESOURCES_PATH = "GameSettings/";
	
	public enum GameDataDownloaderEvents
	{
		/// <summary>
		/// parameter: File_Downloader object
		/// </summary>
		OnFileDownloaded = 1, 
	}
	
	/// <summary>
	/// Enum attribute overriding the default ".xml" extension; the constructor adds a missing
	/// leading dot, so "json" becomes ".json".
	/// </summary>
	protected class FileExtension : Attribute
	{
		public string m_sType;
		
		public FileExtension(string sType)
		{
			if (sType.StartsWith("."))
			{
				m_sType = sType;
			}
			else
			{
				m_sType = "." + sType;
			}
		}
	}
	
	/// <summary>
	/// Enum attribute ordering downloads: higher values are fetched in earlier tiers, and members
	/// without it get 0.
	/// </summary>
	protected class FilePriority : Attribute
	{
		public int m_iPriority;
		
		public FilePriority(int iPriority)
		{
			m_iPriority = iPriority;
		}
	}
	
	public enum FILES
	{
		None, 
		AppConfig, 
		GameDefs,
		
		
		[FilePriority(100)]
		SegmentValidators,
		[FilePriority(99)]
		Segment,
		
		PlayerDefs, 
		
		IAPInfo,
		
		ShoppingInfo, 
		QualitySettings,
		
		AdSystemConfig,
		
		DailyRewardsConfig,
		
		[FileExtension("json")]
		Achievements, 
		
		[FileExtension("json")]
		books, 
		
		[FileExtension("json")]
		Levels,

		[FileExtension("txt")]
		pt_br,
		[FileExtension("txt")]
		en_us,
		[FileExtension("txt")]
		spanish,
		[FileExtension("txt")]
		russian,
		[FileExtension("txt")]
		german,
		IgnoreAppsList,
		
		[FileExtension("json")]
		PowerupPvp,
		TutorialSettings, 
		TutorialTriggers
	}
	
	/// <summary>
	/// Cached by GetFileList; GetHighestPriority reads it directly, so GetFileList must have run
	/// first.
	/// </summary>
	protected static FILES[] m_vAvailableFiles = null;
	
	protected bool m_bDownloadComplete = false;
	protected bool m_bDownloadSuccess = false;
	protected static bool? m_bIsDownloadFromServer;
	/// <summary>
	/// Filled by SetFileChangeDate, one entry per FILES member except None, in enum order.
	/// </summary>
	public DynamicFile[] m_pDynamicFile;
	
	protected bool m_bAllFilesDone = false;
	
	
	protected int m_iCurrentAttempt = 0;
	
	protected int m_iDownloadProgress = 0;
	
	/// <summary>
	/// Total number of Xmls
	/// </summary>
	protected int m_iDownloadTotal = 0;
	
	/// <summary>
	/// Points at the list built by the latest InitDownloadCoroutine run, for GetDownloadProgress.
	/// </summary>
	protected List<DynamicFile> m_lCurrentDownloads = null;
	
	
	private static GameDataDownloader m_instance = null;
	
	/// <summary>
	/// Prepended to every PlayerPrefs key written or read through PlayerPrefs_SetString/GetString.
	/// </summary>
	protected static string m_sSavePrefix = "";
	
	public static GameDataDownloader GetInstance()
	{
		if (m_instance == null)
		{
			m_instance = new GameDataDownloader();
		}
		
		return m_instance;
	}
	
	/// <summary>
	/// Dropping the singleton makes the next GetInstance build a fresh one; the static file list,
	/// server flag and save prefix survive.
	/// </summary>
	public static void Clear()
	{
		if (IsDownloadFromServer())
		{
			if (m_instance != null)
			{
				if (m_instance.m_pDynamicFile != null)
				{
					for (int i = m_instance.m_pDynamicFile.Length-1; i >= 0; i--)
					{
						m_instance.m_pDynamicFile[i] = null;
					}
				}
			}
		}
		m_instance = null;
	}

	/// <summary>
	/// Each pass runs a full download and waits one second; InitDownloadCoroutine resets success to
	/// true and SaveDownloadedFiles clears it on any failure. The callback runs afterwards either
	/// way, with no result passed, so callers check IsDownloadSuccess; with iMaxTry of 0 or less it
	/// runs at once.
	/// </summary>
	public IEnumerator InitDownloadCoroutineAutoRetry(MonoBehaviour pMono, Action pCallback, int iMaxTry)
	{
		int iCounter = 0;
		m_bDownloadSuccess = false;
		while (!IsDownloadSuccess() && iCounter < iMaxTry)
		{
			yield return pMono.StartCoroutine(InitDownloadCoroutine(null));
			iCounter++;
			yield return new WaitForSeconds(1.0f);
		}
		pCallback();
	}

	public IEnumerator InitDownloadCoroutine(System.Action<bool> pCallback)
	{
		 
		m_bDownloadComplete = false;
		m_bDownloadSuccess = true;
		
		UtilityWWW.ClearCache<TextToDownload>();
		
		if (IsDownloadFromServer())
		{
			m_iDownloadProgress = 0;
			m_iDownloadTotal = 1; // to avoid div by zero
			
			RenrenorConfigReaderUtility.ClearCache();
			
			m_iCurrentAttempt = 0;
			
			if (m_pDynamicFile == null)
			{
				Debug.LogError("it should not happening ...");
			}
			string sRoot = "http://dev-server.example//configserver/app/protected/config/GameSettings/";
			sRoot = GameWebService.GetInstance().GetDownloadSettingsUrl();
			
			List<DynamicFile> vXmlsToDownload = new List<DynamicFile>();
			
			m_lCurrentDownloads = vXmlsToDownload;
			
			// Starts with the top tier; with the current enum that is SegmentValidators at 100.
			int iCurrentPriority = GetHighestPriority(int.MaxValue);
			
			// iterate all files found
			for (int i = 0; i < m_pDynamicFile.Length; i++)
			{
				DynamicFile pDynamicFile = m_pDynamicFile[i];

				// A saved file is reused only if its disk copy validates; a "SKIP" entry with
				// invalid disk data falls back to the Resources copy. Anything left unloaded is
				// queued below.
				if (pDynamicFile.bSaved)
				{
					if (pDynamicFile.sFullFileName.EndsWith(".db"))
					{
						// For sqlite databases, we can't read them as string
						pDynamicFile.sFileData = FileUtility.LoadFile(pDynamicFile.sFullSaveFileName, false);
					}
					else
					{
						pDynamicFile.sFileData = FileUtility.LoadFile(pDynamicFile.sFullSaveFileName);
					}
					
					if (IsValidDownlodedData(pDynamicFile.sFileData, pDynamicFile.eFile))
					{
						pDynamicFile.bLoaded = true;
					}
					else if (pDynamicFile.sChangeDate == "SKIP")
					{
						pDynamicFile.sFileData = GetFileResources(pDynamicFile.eFile);
						pDynamicFile.bLoaded = true;
					}
				}

				if (pDynamicFile.bLoaded == false)
				{
					vXmlsToDownload.Add(m_pDynamicFile[i]);
					
					// current Priority
					if (pDynamicFile.iPriority == iCurrentPriority)
					{
						string sUrl = sRoot + m_pDynamicFile[i].sFullFileName;
						
						// sqlite data support
						if (sUrl.EndsWith(".db"))
						{
							m_pDynamicFile[i].dlBinary = new BinaryToDownload(OnLoadText, sUrl);
						}
						else
						{
							m_pDynamicFile[i].dlText = new TextToDownload(OnLoadText, sUrl);
						}
						
						UtilityWWW.AddToList(m_pDynamicFile[i].GetDownloader());
					}
				}
			}
			
			yield return null;

			// Fast count how many files to retrieve
			m_iDownloadTotal = vXmlsToDownload.Count; // to count files downloaded or not
			
			m_bAllFilesDone = false;
			// Runs once per frame until a whole pass finds nothing loading, pending or requeued by
			// OnFailDownload.
			while (m_bAllFilesDone == false)
			{
				m_iDownloadProgress = 0;
				// assume... so with attempt we can do...
				m_bAllFilesDone = true;
				
				for (int i = 0; i < vXmlsToDownload.Count; i++)
				{
					DynamicFile pXmlToDownload = vXmlsToDownload[i];
					
					// if they still not finished
					UtilityWWW.LOAD_STATE eLoadState = pXmlToDownload.GetLoadState();
					
					// One download still in flight ends this pass early so the rest are checked
					// next frame.
					if (eLoadState == UtilityWWW.LOAD_STATE.LOADING)
					{
						m_bAllFilesDone = false;
						break;
					}
					
					//check if all of them are finished
					bool bAllDowloaded = true;
					// Files without a downloader are ignored here, so this holds when every
					// started download has succeeded.
					for (int j = 0; j < vXmlsToDownload.Count; j++)
					{
						DynamicFile pFile = vXmlsToDownload[j];
						if ((pFile.GetDownloader() != null) && (pFile.GetLoadState() != UtilityWWW.LOAD_STATE.SUCCESS))
						{
								bAllDowloaded = false;
						}
					}
					
					// SaveDownloadedFiles skips files already saved and loaded, so repeating this
					// check across passes does not save twice.
					if (bAllDowloaded) // all loaded, so current priority task is ok
					{
						// save the downloaded files
						SaveDownloadedFiles(vXmlsToDownload);

						// Tiers step down by attribute value: 100, then 99, then 0; once at 0 the
						// result stays 0, and only files with no downloader yet are started.
						iCurrentPriority = GetHighestPriority(iCurrentPriority);
						

						// iterate all files found
						for (int j = 0; j < vXmlsToDownload.Count; j++)
						{
							DynamicFile pFile = vXmlsToDownload[j];
							UtilityWWW.LOAD_STATE eFileLoadState = pFile.GetLoadState();
							if (eFileLoadState != UtilityWWW.LOAD_STATE.SUCCESS && pFile.GetDownloader() == null)
							{
								if (pFile.iPriority == iCurrentPriority)
								{
									sRoot = GameWebService.GetInstance().GetDownloadSettingsUrl();
									
									string sUrl = sRoot + pFile.sFullFileName;
									
									if (sUrl.EndsWith(".db"))
									{
										pFile.dlBinary = new BinaryToDownload(OnLoadText, sUrl);
									}
									else
									{
										pFile.dlText = new TextToDownload(OnLoadText, sUrl);
									}
									
									UtilityWWW.AddToList(pFile.GetDownloader());
								}
							}
						}
					}
					
					// OnFailDownload may requeue the file and clear m_bAllFilesDone to keep the
					// loop running.
					if (eLoadState == UtilityWWW.LOAD_STATE.ERROR)
					{
						OnFailDownload(pXmlToDownload.GetDownloader());
					}
					else if (pXmlToDownload.IsDownloadSuccess())
					{
						// Reset to 0 at the start of each pass, so this counts successes seen in
						// the current pass.
						m_iDownloadProgress++;

						if (pXmlToDownload.bDownloaded == false)
						{
							// To count only once
							pXmlToDownload.bDownloaded = true;
						}
					}
					else
					{
						// If current one DownloadSuccess is not ready, break this loop!
						m_bAllFilesDone = false;
						// A file whose tier has not started yet keeps the loop alive without
						// blocking checks of later entries.
						if (pXmlToDownload.GetDownloader() == null)
						{
							continue;
						}
						break;
					}
				}
				yield return null;
			}
		}
		
		yield return null;
		m_bDownloadComplete = true;
		
		OnDownloadComplete(pCallback);
	}
	
	/// <summary>
	/// Stores each successful, valid download to memory and disk and fires the per-file event; any
	/// invalid or missing result clears m_bDownloadSuccess so an auto-retry run tries again.
	/// </summary>
	protected void SaveDownloadedFiles(List<DynamicFile> vXmlsToDownload)
	{
		for (int i = 0; i < vXmlsToDownload.Count; i++)
		{
			DynamicFile pXmlToDownload = vXmlsToDownload[i];
			
			if (pXmlToDownload.GetDownloader() == null) // never loaded so we cannot proceed
			{
				continue;
			}
			if (pXmlToDownload.bSaved && pXmlToDownload.bLoaded) // already saved
			{
				continue;
			}
			
			bool aux = false;
            
			if (pXmlToDownload.IsDownloadSuccess())
			{
				// get data first
				string sResponseText = null;
				// sqlite data support
				byte[] sResponseData = null;

				if(pXmlToDownload.dlText != null)
				{
				    // Only one of the two downloaders is set, so exactly one of these response
				    // variables is filled.
				    sResponseText = (string)pXmlToDownload.dlText.GetTarget();
				}
				else if (pXmlToDownload.dlBinary != null)
				{
				    sResponseData = (byte[])pXmlToDownload.dlBinary.GetTarget();
				}
				// And now we have sResponseText or sResponseData defined
				
				// Validate
				if (!ValidateFile(sResponseText, pXmlToDownload.eFile))
				{
					Debug.LogError("Failed parsing [" + pXmlToDownload.sFileName + "]");
					m_bDownloadSuccess = false;
					continue;
				}
				else if(sResponseText != null && sResponseText.EndsWith(Defs.SERVER_RESPONSE_ERROR_NO_DATA))
				{
					//skip
				}
				else
				{
					aux = true;
					// save to our prop structure
					pXmlToDownload.SetData(sResponseText);
					pXmlToDownload.SetData(sResponseData);
					
					// save in specific place
					pXmlToDownload.Save();
					pXmlToDownload.bLoaded = true;
					
					// notify all who wants to know this case
					OnFileDownloaded(pXmlToDownload, GetSuccessDownloadProgress());
				}
			}
			
			if (!aux) // failed to retrieve some xml
			{
				m_bDownloadSuccess = false; //retry
				Debug.LogWarning("Download Failed: " + pXmlToDownload.sFullFileName);
			}

		}
	}
	
	/// <summary>
	/// Rejects null or empty content. Content that parses as XML is rejected if it has an element
	/// with ID "title"; content that fails to parse is rejected only when the file name ends in
	/// ".xml", so JSON and text files pass.
	/// </summary>
	protected static bool ValidateFile(string sFileContent, FILES eFile)
	{
		if (string.IsNullOrEmpty(sFileContent))
		{
			Debug.LogError("NULL content!!");
			return false;
		}
		
		// validacao de abertura do conteudo
		// tudo que nao e do tipo XML no caso do gamedefs sera invalido
		XmlDocument doc = new XmlDocument();
		// No resolver, so loading does not fetch external DTDs or entities.
		doc.XmlResolver = null;
		try
		{
			doc.LoadXml(sFileContent);
			
			// xml da getErrorMessage formato erro => verificacao
			XmlElement titleElement = doc.GetElementById("title");
			if ((titleElement != null))
			{
				Debug.LogError("Download Error: " + titleElement.Value.ToString() + " full: " + sFileContent);
				return false;
			}
		}
		catch (Exception)
		{
			if (GetFileName(eFile).EndsWith(".xml"))
			{
				return false;
			}
		}
		
		return true;
	}

	
	protected void OnDownloadComplete(Action<bool> pCallback)
	{
		if (pCallback != null)
			pCallback(IsDownloadSuccess());
	}
	
	private int [] ParseIntArray(string sStr)
	{
		if ((sStr == null) || (sStr.Length < 3))
		{
			return null;
		}
		
		string [] aValues = sStr.Split(new char [] {','});
		int [] aIntValues = new int [aValues.Length];
		
		int iAuxInt = 0;
		
		for (int i = 0; i < aValues.Length; i++)
		{
			int.TryParse(aValues[i], out iAuxInt);
			aIntValues[i] = iAuxInt;
			iAuxInt = 0;
		}
		
		return aIntValues;
	}

	/// <summary>
	/// Enum.GetValues orders by value, so index 0 is None (value 0) and is skipped; the result is
	/// built once and cached.
	/// </summary>
	public static FILES [] GetFileList()
	{
		if (m_vAvailableFiles == null)
		{
			// Doing this to take out the first element
			Array avl = System.Enum.GetValues(typeof(FILES));
			m_vAvailableFiles = new FILES[avl.Length - 1];
			for (int i = 0; i < m_vAvailableFiles.Length; i++)
			{
				m_vAvailableFiles[i] = (FILES)avl.GetValue(i + 1);
			}
		}

		return m_vAvailableFiles;
	}
	
	/// <summary>
	/// None yields null. In server mode a ready downloader answers from memory (null if the member
	/// is absent); before that it tries the disk copy named after the enum, then Resources. Local
	/// mode always uses Resources.
	/// </summary>
	public string GetFile(FILES eFile)
	{
		if (eFile == FILES.None)
		{
			return null;
		}
		
		
		// get the file from the server if yes
		if (IsDownloadFromServer())
		{
			// if ready, then use the loaded file
			if (IsReady())
			{
				for (int i = 0; i < m_pDynamicFile.Length; i++)
				{
					if (m_pDynamicFile[i].eFile == eFile)
					{
						return m_pDynamicFile[i].sFileData;
					}
				}
			}
			else // we are still downloading and already tried to use before
			{
				string sSaveData = FileUtility.LoadFile(eFile.ToString() + ".dat"); // we hardly depending on name
				if (IsValidDownlodedData(sSaveData, eFile))
				{
					return sSaveData;
				}
				else
				{
					return GetFileResources(eFile);
				}
			}
			
			return null;
		}
		else
		{
			return GetFileResources(eFile);
		}
	}
	
	/// <summary>
	/// Returns 1 for None and in local mode; otherwise the version of the enum-named .dat file.
	/// </summary>
	public int GetFileVersion(FILES eFile)
	{
		if (eFile == FILES.None)
		{
			return 1;
		}
		
		
		// get the file from the server if yes
		if (IsDownloadFromServer())
		{
			return FileUtility.GetFileVersion(eFile.ToString() + ".dat");
		}
		else
		{
			return 1;
		}
	}
	
	/// <summary>
	/// Resources.Load takes no extension, so "GameSettings/Levels" finds the Levels asset; a
	/// missing asset gives null.
	/// </summary>
	protected string GetFileResources(FILES eFile)
	{
		string sPath = RESOURCES_PATH + eFile.ToString();
		TextAsset pDataText = (TextAsset)Resources.Load(sPath, typeof(TextAsset));
		
		if (pDataText != null)
		{
			return (pDataText.ToString());
		}
		return null;
	}
	
	/// <summary>
	/// A name matching a FILES member goes straight to GetFile(FILES). Any other name is read from
	/// name + ".dat" and validated as FILES.None, whose name "None.xml" requires the content to
	/// parse as XML; if that fails, GetFile(None) returns null.
	/// </summary>
	public string GetFile(string sFileName)
	{
		FILES eFile = FILES.None;
		string sFile = null;
		if (System.Enum.IsDefined(typeof(FILES), sFileName))
		{
			eFile = (FILES)Enum.Parse(typeof(FILES), sFileName);
		}
		// Try first with literal file name
		else
		{
			string s = FileUtility.LoadFile(sFileName + ".dat");
			if (IsValidDownlodedData(s, eFile))
			{
				sFile = s;
			}
		}

		if (sFile == null)
		{
			sFile = GetFile(eFile);
		}
		
		return sFile;
	}
	
	public bool IsDownloadComplete()
	{
		if (IsDownloadFromServer())
		{
			return m_bDownloadComplete;
		}
		else
		{
			return true;
		}
	}
	
	public bool IsDownloadSuccess()
	{
		return m_bDownloadSuccess;
	}
	
	
	public bool IsReady()
	{
		
		if (IsDownloadFromServer())
		{
			return IsDownloadComplete() && IsDownloadSuccess();
		}
		else
		{
			return true;
		}
	}
	
	/// <summary>
	/// Example: 3 successes counted in the last pass out of 12 queued files gives 0.25; local mode
	/// reports 1.
	/// </summary>
	public float GetSuccessDownloadProgress()
	{
		if (IsDownloadFromServer())
		{
			if (m_iDownloadTotal > 0)
			{
				return (float)m_iDownloadProgress / (float)m_iDownloadTotal;
			}
			
			return 0.0f;
		}
		else
		{
			return 1.0f;
		}
	}
	
	/// <summary>
	/// Each started downloader adds its progress divided by the queue size, so unstarted files
	/// count as 0: with four files, two at 0.5 and two unstarted, the result is 0.25.
	/// </summary>
	public float GetDownloadProgress()
	{
		float fProgress = 0.0f;
		if (m_lCurrentDownloads != null)
		{
			int iSize = m_lCurrentDownloads.Count;
			for (int i = 0; i < m_lCurrentDownloads.Count; i++)
			{
				ObjectToDownloadBase pDownloader = m_lCurrentDownloads[i].GetDownloader();
				if (pDownloader != null)
				{
					fProgress += pDownloader.GetProgress()/iSize;
				}
			}
		}
		return fProgress;
	}
	
	private void OnLoadText(IObjectToLoad loadedObj)
	{
	}
	
	/// <summary>
	/// Returns without retrying when there is no loader or error text.
	/// </summary>
	private void OnFailDownload(IObjectToLoad loadedObj)
	{
		if ((loadedObj == null) || (loadedObj.GetLoader() == null) || (loadedObj.GetLoader().GetError() == null))
				{
					return;
				}
		
		int iAttempt = loadedObj.GetAttemptCount();
		
		// A 404 counts as all attempts used, so the file is not requeued.
		if (loadedObj.GetLoader().GetError().StartsWith("404"))
		{
			iAttempt = Defs.DOWNLOAD_MAX_ATTEMPTS_XML;
		}
		else
		{
			// Tracks the highest attempt count seen in this run.
			if (iAttempt > m_iCurrentAttempt)
			{
				m_iCurrentAttempt = iAttempt;
			}
		}
		
		// Requeuing clears m_bAllFilesDone so the wait loop in InitDownloadCoroutine keeps polling
		// this file.
		if (iAttempt < Defs.DOWNLOAD_MAX_ATTEMPTS_XML)
		{
			m_bAllFilesDone = false;
			UtilityWWW.AddToList(loadedObj);
		}
	}
	
	/// <summary>
	/// Cached in a nullable static on first call and never recomputed, not even by Clear.
	/// </summary>
	public static bool IsDownloadFromServer()
	{
		if (m_bIsDownloadFromServer == null)
		{
			GameObject pAux = GameObject.Find("GameDataDownloader");
			if (pAux == null)
			{
				Debug.LogWarning("USING LOCAL FILES");
				m_bIsDownloadFromServer = false;
			}
			else
			{
				m_bIsDownloadFromServer = pAux.activeInHierarchy;
			}
		}
		
		return m_bIsDownloadFromServer.Value;
	}
	
	/// <summary>
	/// The bundle maps full file names such as "Levels.json" to change dates. Without server mode
	/// or a bundle, the current time is used as the date.
	/// </summary>
	public void SetFileChangeDate(JsonObjectHelper bundle)
	{
		GameDataDownloader.FILES[] downloads = GetFileList();
		m_pDynamicFile = new DynamicFile[downloads.Length];
		for (int i = 0; i < downloads.Length; i++)
		{
			GameDataDownloader.FILES eFile = downloads[i];
			
			DynamicFile aux = new DynamicFile();
			aux.sFileName = eFile.ToString();
			aux.sFullFileName = GetFileName(eFile);
			aux.iPriority = GetFilePriority(eFile);
			aux.sFullSaveFileName = eFile + ".dat";
			aux.bLoaded = false;
			aux.sFileData = string.Empty;
			aux.dlText = null;
			aux.dlBinary = null;
			
			aux.eFile = eFile;
			
			string sDate;

			if (IsDownloadFromServer() && bundle != null)
			{
				sDate = bundle.GetString(aux.sFullFileName);
			}
			else
			{
				sDate = System.DateTime.Now.ToString();
			}
			
			// A "SKIP" date marks the file saved without comparing dates, so it is read from disk
			// or Resources instead of downloaded.
			if (sDate == "SKIP")
			{
				aux.sChangeDate = sDate;
				aux.bSaved = true;
				m_pDynamicFile[i] = aux;
			}
			else
			{
				aux.sChangeDate = sDate;
				
				if ((sDate == null) || (sDate == string.Empty))
				{
					Debug.LogError("[" + eFile + "] MUST include the change time on SERVER side");
				}
				
				// download check
				string sSavedDate = aux.GetSavePefKey();
				string sFileDate = GameDataDownloader.PlayerPrefs_GetString(sSavedDate, null);
				
				// A stored date differing from the server date leaves the file unsaved, which
				// queues it for download.
				if (string.IsNullOrEmpty(sSavedDate) == true || sFileDate != sDate)
				{
					aux.bSaved = false;
				}
				else
				{
					aux.bSaved = true;
				}
			
				m_pDynamicFile[i] = aux;
			}
		}
	}
	
	public static void Test()
	{
		GameDataDownloader.FILES [] avl = GetFileList();
		foreach (var item in avl)
		{
			Debug.Log(item.ToString() + ".xml");
		}
	}
	
	public static bool IsValidDownlodedData(string sData, GameDataDownloader.FILES eFile)
	{
		if (string.IsNullOrEmpty(sData))
		{
			return false;
		}
		
		return ValidateFile(sData, eFile);
	}
	
	/// <summary>
	/// Defaults to ".xml" unless a FileExtension attribute is present: GameDefs gives
	/// "GameDefs.xml", Levels gives "Levels.json". Reflection errors are logged and the default
	/// kept.
	/// </summary>
	public static string GetFileName(FILES eFile)
	{
		string sExtension = ".xml";
		
			System.Type objEnum = eFile.GetType();
			try
			{
				if (objEnum != null)
				{
					MemberInfo[] objArray = objEnum.GetMember(eFile.ToString());
					if ((objArray.Length > 0))
					{
						if ((objArray[0] != null))
						{
							object[] customAttributes = ((MemberInfo)objArray[0]).GetCustomAttributess(typeof(FileExtension), false);
							if ((customAttributes != null) && (customAttributes.Length > 0) && (customAttributes[0] != null) && (customAttributes[0] is FileExtension))
							{
								sExtension = ((FileExtension)customAttributes[0]).m_sType;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				Debug.LogError("error getting file name: " + eFile);
			}

		
		return eFile.ToString() + sExtension;
	}
	
	// For absolute priority:
	// When all downloads with higher Priority where downloaded
	// Issue a download series with lower Priority
	 // iCurrent is the current priority
	public static int GetHighestPriority(int iCurrent)
	{
		int iHighest = 0;
		
		for (int i = 0; i < GameDataDownloader.m_vAvailableFiles.Length; i++)
		{
			int iCurrentPriority = GetFilePriority(m_vAvailableFiles[i]);

			if (iCurrentPriority > iHighest && (iCurrentPriority < iCurrent))
			{
				iHighest = iCurrentPriority;
			}
		}
		
		return iHighest;
	}

	//
	// Zero (0) means that has no Priority :-)
	//
	public static int GetFilePriority(FILES eFile)
	{
		int iPriority = 0;
		
		System.Type objEnum =  eFile.GetType();
		try
		{
			if ((objEnum != null))
			{
				MemberInfo[] objArray = objEnum.GetMember(eFile.ToString());
				if ((objArray.Length > 0))
				{
					if ((objArray[0] != null))
					{
						object[] customAttributes = ((MemberInfo)objArray[0]).GetCustomAttributess(typeof(FilePriority), false);
						if ((customAttributes != null) && (customAttributes.Length > 0) && (customAttributes[0] != null) && (customAttributes[0] is FilePriority))
						{
							iPriority = ((FilePriority)customAttributes[0]).m_iPriority;
						}
					}
				}
			}
		}
		catch (System.Exception)
		{
			Debug.LogError("error getting file priority: " + eFile);
		}
		
		return iPriority;
	}

	/*
	 * Custom code start here
	 */
	private void OnFileDownloaded(DynamicFile pFile, float fProgress)
	{
		// The Levels payload is a JSON array of objects with "name" and "content"; each content is
		// written to name + ".dat" before the levels are reloaded.
		if (pFile.eFile == FILES.Levels)
		{
			string @out = pFile.sFileData;
			if (@out != null)
			{
				JsonObjectHelper jsonHelper = new JsonObjectHelper(@out);
				if (jsonHelper.IsInitialized())
				{
					Hashtable[] textures = jsonHelper.ToArray();
					foreach (Hashtable texture in textures)
					{
						string sName = texture["name"].ToString();
						if (!IsRelativeDataFileName(sName))
						{
							Debug.LogWarning("Invalid level file name: " + sName);
							continue;
						}
						FileUtility.SaveFile(
							sName+".dat",
							(texture["content"].ToString())
						);
					}

					// Reload level
					LoadManager.Instance.ReloadLevels();
				}
			}
		}
		
		// Drops cached config reads so later reads see the new GameDefs.
		if (pFile.eFile == FILES.GameDefs)
		{
			RenrenorConfigReaderUtility.ClearCache();
		}
		
		// yes, downloaded
		Solmevio.Trigger.RenrenorTriggerManager.TriggerEvent(GameDataDownloaderEvents.OnFileDownloaded.ToString(), pFile, fProgress);
	}

	/// <summary>
	/// Rejects empty names, names with invalid path characters, rooted paths and any ".." segment
	/// split on either slash: "world1/level2" passes, "a/../b" does not.
	/// </summary>
	private static bool IsRelativeDataFileName(string sName)
	{
		if (string.IsNullOrEmpty(sName) || sName.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0 || System.IO.Path.IsPathRooted(sName))
		{
			return false;
		}
		foreach (string sPart in sName.Split('/', '\\'))
		{
			if (sPart == "..")
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Writes the content and date to disk at once with priority 0. The in-memory entry is replaced
	/// only when IsReady; otherwise GetFile, while not ready, reads the new disk copy.
	/// </summary>
	public void SetFileContent(FILES eFile, string sContent, string sChangedDate)
	{
		DynamicFile aux = new DynamicFile();
		aux.sFileName = eFile.ToString();
		aux.sFullFileName = GetFileName(eFile);
		aux.eFile = eFile;
		aux.sFullSaveFileName = eFile + ".dat";
		aux.bLoaded = true;
		aux.sFileData = sContent;
		aux.dlText = null;
		aux.dlBinary = null;
		aux.sChangeDate = sChangedDate;
		
		aux.Save();

		// If is ready, then set as current loaded file
		if (IsReady())
		{
			for (int i = 0; i < m_pDynamicFile.Length; i++)
			{
				if (m_pDynamicFile[i].eFile == eFile)
				{
					m_pDynamicFile[i] = aux;
				}
			}
		}
	}
	
	/// <summary>
	/// Only sFileName is needed to build the PlayerPrefs key for the stored date.
	/// </summary>
	public string GetFileChangedDate(FILES eFile)
	{
		DynamicFile pAux = new DynamicFile();
		pAux.sFileName = eFile.ToString();
		return pAux.GetChangedDate();
	}
	
	/// <summary>
	/// Must match between runs, or stored change dates are not found and every file is downloaded
	/// again.
	/// </summary>
	public static void SetSavePrefix(string sName)
	{
		m_sSavePrefix = sName;
	}
	
	public static void PlayerPrefs_SetString(string sKey, string sValue)
	{
		sKey = m_sSavePrefix + sKey;
		PlayerPrefs.SetString(sKey, sValue);
	}
	
	public static string PlayerPrefs_GetString(string sKey, string sDefaulValue = null)
	{
		sKey = m_sSavePrefix + sKey;
		return PlayerPrefs.GetString(sKey, sDefaulValue);
	}
}
