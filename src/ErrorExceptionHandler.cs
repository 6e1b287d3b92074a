/*
 * Keeps every Unity log message in a memory list and appends that list to a file under the
 * persistent data path when the app pauses or a level loads. Awake turns sFileName into a full
 * path, Start registers the log callback, and Save writes and then empties the buffer. GetLogs
 * returns the whole file and then truncates it to a header. With m_bIsEnabled false, the callback,
 * both save triggers and GetLogs return early.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class ErrorExceptionHandler : MonoBehaviour {
	public string sFileName = "logs.dat";
	public bool m_bIsEnabled = true;
	private List<string> m_pLogList = new List<string>();
	
	void Awake()
	{
		// Runs before Start, so every later read or write uses the absolute path.
		sFileName = Application.persistentDataPath + "/" + sFileName;
	}
	
	void Start()
	{
		if(!m_bIsEnabled)
		{
			return;
		}
		// The callback is registered only if the handler is enabled at Start. Disabling it later
		// is enforced by the check in HandleException.
		Application.RegisterLogCallback(HandleException);
		m_pLogList.Add("---------------- START SESSION ----------------");
	}

	void OnApplicationPause(bool paused)
	{
		if(!m_bIsEnabled)
		{
			return;
		}
		if(paused)
		{
			Save();
		}
	}
	
	void OnLevelWasLoaded(int level)
	{
		if(!m_bIsEnabled)
		{
			return;
		}
		Save();
	}
	
	public void SetDisabled()
	{
		m_bIsEnabled = false;
	}
	
	void HandleException(string condition, string stackTrace, LogType type)
	{
		if(!m_bIsEnabled)
		{
			return;
		}
		// Each entry is one line holding the UTC time, log type, message and stack trace. Save
		// separates entries with a blank line.
		string sLog = 	"date["	+ DateTime.UtcNow + "] type[" + type + "]" +
						" condition[" + condition + "]" +
						" stack: " + stackTrace;
		m_pLogList.Add(sLog);
	}

	private void ClearLog()
	{
		// Append false truncates the file, so only the header remains.
		StreamWriter pFile = new StreamWriter(sFileName, false);
		pFile.Write("### START LOG ###\n\n\n");
		pFile.Flush();
		pFile.Close();
	}

	private void Save()
	{
		// Append true keeps entries from earlier saves and sessions in the file.
		StreamWriter pFile = new StreamWriter (sFileName, true);
		foreach(string sLog in m_pLogList)
		{
			pFile.Write (sLog+"\n\n");
		}
		pFile.Flush();
		pFile.Close();
		m_pLogList.Clear();
	}
	
	public string GetLogs(bool bClear = true)
	{
		if(!m_bIsEnabled)
		{
			return string.Empty;
		}
		
		string sLogFileContent = string.Empty;
		if(File.Exists(sFileName))
		{
			StreamReader pFile = new StreamReader(sFileName);
			sLogFileContent = pFile.ReadToEnd();
			pFile.Close();
		}
		
		// The file is reset even when it did not exist, so the next call returns only entries
		// saved after this one. Entries still in m_pLogList are not in the returned text until the
		// next Save.
		ClearLog();
		return sLogFileContent;
	}
}
