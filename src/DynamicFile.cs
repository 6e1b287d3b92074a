/*
 * Holds the state of one configuration file: its names, change date, text or binary content, and
 * at most one text or binary downloader. Load state and success come from whichever downloader is
 * set. Save writes the content to disk and stores the change date under a prefixed PlayerPrefs
 * key, which GetChangedDate reads back.
 */
using System.Diagnostics;
using Solmevio.Utils;
using Solmevio.Web;

[DebuggerDisplay("{sFileName}, saved = {bSaved}")]
public class DynamicFile
{
	public bool bSaved = false;
	public bool bDownloaded = false;
	public string sFileName;
	public string sFullFileName;
	public string sFullSaveFileName;
	public bool bLoaded = false;
	public string sChangeDate;
	public int iPriority;
	public string sFileData;
	public TextToDownload dlText;
	public BinaryToDownload dlBinary;

	// sqlite data support
	public byte[] vBinaryData;

	public GameDataDownloader.FILES eFile;
	
    
	public DynamicFile()
	{
	}
	
	/// <summary>
	/// The text downloader wins if both are set; with neither set this returns null, which
	/// GetLoadState maps to NONE.
	/// </summary>
	public ObjectToDownloadBase GetDownloader()
	{
		if (dlText != null)
		{
			return dlText;
		}
		else if (dlBinary != null)
		{
			return dlBinary;
		}
		return null;
	}

	public UtilityWWW.LOAD_STATE GetLoadState()
	{
		if (GetDownloader() != null)
		{
			return GetDownloader().GetLoadState();
		}
		
		return UtilityWWW.LOAD_STATE.NONE;
	}

	public bool IsDownloadSuccess()
	{
		// A CACHED result counts as success as well as a fresh SUCCESS.
		return GetLoadState() == UtilityWWW.LOAD_STATE.SUCCESS || GetLoadState() == UtilityWWW.LOAD_STATE.CACHED;
	}
	
	public void Dump()
	{
		UnityEngine.Debug.Log("DUMP! bSaved[" + bSaved + "] sFileName[" + sFileName + "] sFullFileName[" + sFullFileName + "] bLoaded[" + bLoaded + "] sData[" + sFileData  + "] sChangeDate[" + sChangeDate + "] iPriority[" + iPriority + "]");
	}
	
	/// <summary>
	/// String content takes precedence over binary; if both are null nothing is written, but the
	/// date is still stored and bSaved still set.
	/// </summary>
	public void Save()
	{
		// save new file
		if (sFileData != null)
		{
			FileUtility.SaveFile(sFullSaveFileName, sFileData);
		}
		else if (vBinaryData != null)
		{
			FileUtility.SaveFile(sFullSaveFileName, vBinaryData, false);
		}
		
		// save new date
		GameDataDownloader.PlayerPrefs_SetString(GetSavePefKey(), sChangeDate);
		
		// save locally and also let check quick
		bSaved = true;
	}
	
	
	
	
	public string GetFileData()
	{
		return sFileData;
	}
	
	public void SetData(string sData)
	{
		sFileData = sData;
	}
	
	// sqlite data support
	public void SetData(byte[] vBinary)
	{
		vBinaryData = vBinary;
	}
	
	
	public string GetChangedDate()
	{
		return GameDataDownloader.PlayerPrefs_GetString(GetSavePefKey());
	}
	
	/// <summary>
	/// The save prefix is added later by PlayerPrefs_GetString/SetString, so the stored key is
	/// prefix + "DynFile" + file name.
	/// </summary>
	public string GetSavePefKey()
	{
		return "DynFile" + sFileName;
	}
}
