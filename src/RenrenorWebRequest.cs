/*
 * Carries one call to the web server: its parameters, its headers, a raw string of parameter
 * values used for signing, the Unity WWW, the merged result code and the listeners to notify.
 * Parameters gather in a dictionary until CreateRequest copies them into a WWWForm and opens the
 * WWW on the server's address for the action. Result codes are added as the call is created,
 * retried and answered, and Callback hands the data and result to the listeners. ToJson, FromJson
 * and Dump move the call and its result to and from JSON files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solmevio.JSON;
using UnityEngine;
using Solmevio.Utils;
using Solmevio.Utils.Extensions;
using Solmevio.Web;
using Solmevio.Managers;
public class RenrenorWebRequest {
   public RenrenorWebRequestResponse m_RequestResponse;
	protected RenrenorWebRequestData m_RequestData;
	 
	protected WWWForm m_pForm;
	/// <summary>
	/// Pairs reach the form only at CreateRequest, so changes made before it, such as compression,
	/// are what gets sent.
	/// </summary>
	Dictionary<string, string> m_pFormData = new Dictionary<string, string>();
	protected Dictionary<string, string> m_dHeaders = new Dictionary<string, string>();
	  
	 private WWW m_pWWW ;
	 public WWW WWW{
		get{ return m_pWWW;}
		set {m_pWWW = value;}
	}
    /// <summary>
    /// Values are joined with no keys or separators, in the order added, so "7" then "x" give "7x".
    /// It feeds the signature and keeps the uncompressed values.
    /// </summary>
    protected string m_sRequestRaw;
	public RenrenorWebRequest(RenrenorWebRequestData pRequestData, RenrenorWebRequestCallback[] pCallbacks){
		m_RequestData = pRequestData;
		m_pCallbacks = pCallbacks;
		m_pForm = new WWWForm();
		m_sRequestRaw = string.Empty;
		AddParameters(pRequestData.lParams);
		m_iRetryCount = 0;
        m_fTime = Time.time;
		 m_bExpired = false;
	}
	
	public Dictionary<string, string> FormData  {get{return m_pFormData;}}
	  
	public WWWForm Form {get{return m_pForm ;}}
    public string RequestRaw { get { return m_sRequestRaw; } }


    protected RenrenorWebRequestCallback[] m_pCallbacks;
	public string GetId(){
		return m_sId;
	}
	 
	public RenrenorWebRequestData RequestData {get{return m_RequestData;}}
	public RenrenorWebRequestResponse RequestResponse {get{return m_RequestResponse;}set{m_RequestResponse = value;}}
	
	private int m_iRetryCount;
	public int RetryCount{ get{ return m_iRetryCount;}}
   private float m_fTime ;
	protected  bool m_bShowingLoading;
	public bool ShowingLoading{ get{return m_bShowingLoading;}set{m_bShowingLoading = value;}}
	  
	 protected  bool m_bExpired;
	public bool Expired{ get{return m_bExpired;}set{m_bExpired = value;}}
	 
	
	
	public void AddHeader(string sParam, string sValue){
		
		// This is an indexer assignment, so a repeated header name keeps only its latest value.
		m_dHeaders[sParam] = sValue;
	}


   
	public void AddParameter(string sParam, string sValue){
		
		// Dictionary.Add throws on a key already present, so one name can't come from both the
		// request's own parameters and the default parameters.
		m_pFormData.Add(sParam, sValue);
		
		
		m_sRequestRaw += sValue;
	}
	
	public void AddParameters(Dictionary<string, string> lParameters){
		if(lParameters != null  && lParameters.Count > 0){
			foreach(KeyValuePair<string, string> pData in lParameters){
				AddParameter(pData.Key, pData.Value);
			}
		}
	}
	public void SetSignature(string sSig){
		
		m_RequestData.sSignature =sSig;
	}
	
  
	private void LoadForm() {
		
		foreach(KeyValuePair<string, string> pData in m_pFormData){
		
			Form.AddField(pData.Key, pData.Value);
		}
	}
	public void CreateRequest(RenrenorServerConfig pServer ) {
		Log("CreateRequest: " + pServer.GetUrl(m_RequestData.sAct),1);
		m_sId = DateTime.UtcNow.Ticks.ToString();
		
		

		m_RequestResponse.ResultCode = m_RequestResponse.ResultCode.Add(RenrenorWebRequestResponseCode.Created);
		m_RequestResponse.sAct = m_RequestData.sAct;
		
		
		LoadForm();
		   // With no form fields, the WWW gets only the address and the headers are not sent.
		   // Otherwise it posts the form bytes with the headers.
		   if (m_pForm.data.Length == 0)
		 {
			 m_pWWW = new WWW(pServer.GetUrl(m_RequestData.sAct));
         
		 }
		 else
		 {
			  m_pWWW = new WWW(pServer.GetUrl(m_RequestData.sAct), m_pForm.data, m_dHeaders);
         
		 }
	}
	
	 
	/// <summary>
	/// Replaces the whole result code with Retry instead of adding to it, and counts the attempt.
	/// </summary>
	public void PrepareToRetry(){
		m_iRetryCount++;
		m_RequestResponse.ResultCode = RenrenorWebRequestResponseCode.Retry;
		
	}
	
	
	/// <summary>
	/// With iMaxAttempt 3, the checks at RetryCount 0, 1 and 2 pass, so at most three retries
	/// follow. A fatal error ends retries at once.
	/// </summary>
	public bool CanAutoRetry() {
		if(m_RequestData.bAutoRetry && RetryCount < m_RequestData.iMaxAttempt && !m_RequestResponse.IsFatalError()){
			return true;
		}
		
		return false;
	}
	
	public void SetResponse(RenrenorWebRequestResponse pResponse){
		
		m_RequestResponse.ResultCode = m_RequestResponse.ResultCode.Add(pResponse.ResultCode);
		m_RequestResponse.sResponse = pResponse.sResponse;
	}
	public void Callback() {
		// Listeners run in array order on the same data and response. Null entries and a null
		// array are skipped.
		if(m_pCallbacks != null){
			foreach(RenrenorWebRequestCallback pCallback in m_pCallbacks){
				if(pCallback != null){
				  pCallback(m_RequestData , m_RequestResponse);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true once more than fTolerance seconds of game time have passed since construction.
	/// For example, a call built at 5.0 and checked at 5.15 with a tolerance of 0.1 gives true.
	/// </summary>
	public bool MayShowLoading(float fTolerance = 0.2f){
		
		float fElapsedTime = (Time.time - m_fTime);
        Debug.Log("fElapsedTime :" + fElapsedTime);
        if ( fElapsedTime > fTolerance)
        {
            return true;
        }
		return false;
	}
	
	/// <summary>
	/// The service stores this routine before starting it, so the timeout watcher and StopRequest
	/// can stop it.
	/// </summary>
	protected IEnumerator m_pRequestRoutine;
	string m_sId ;

	public void SetRequestRoutine(IEnumerator pRequestRoutine){
		m_pRequestRoutine = pRequestRoutine;
	}

	public IEnumerator  GetRequestRoutine(){
		return m_pRequestRoutine;
	}

	/// <summary>
	/// The "response" part is written only once the response is completed, and "params" only when
	/// parameters exist.
	/// </summary>
	public string ToJson() {
	
		Hashtable pData = new Hashtable();
		 
		
		Hashtable pRequestData = new Hashtable();
		pRequestData.Add("act",m_RequestData.sAct);
		pRequestData.Add("sig",m_RequestData.sSignature);
		pRequestData.Add("raw",m_sRequestRaw);
		if(m_RequestData.lParams != null){
		  pRequestData.Add("params",m_RequestData.lParams.ToHashtable());
		}
		
		pData.Add("request",pRequestData);
		
		if(m_RequestResponse.Completed()){
			Hashtable pRequestResponse = new Hashtable();
			pRequestResponse.Add("response",m_RequestResponse.sResponse );
			pRequestResponse.Add("resultcode",m_RequestResponse.ResultCode.ToString());
			
			pData.Add("response",pRequestResponse);
		}
		
		return MiniJSON.JsonEncode(pData);
		
	}
	
	/// <summary>
	/// Text that doesn't parse changes nothing, and a missing part leaves its fields as they were.
	/// </summary>
	public void FromJson(string sJson){
		JsonObjectHelper pData = new JsonObjectHelper(sJson);
		 if(pData.IsInitialized()){
			Hashtable pRequestData = 	pData.GetHastable("request");
			Hashtable pRequestRaw = 	pData.GetHastable("response");
			
			if(pRequestData != null){
				JsonObjectHelper pDetailData = new JsonObjectHelper(pRequestData);
				m_RequestData.sSignature = 	pDetailData.GetString("sig");
				m_RequestData.sAct = 	pDetailData.GetString("act");
				m_sRequestRaw= pDetailData.GetString("raw");
				
				if(pDetailData.GetHastable("params") != null){
					Dictionary<string, string> lParam = pDetailData.GetHastable("params").HashtabletoDictionary<string, string>();
					 m_RequestData.lParams = new Dictionary<string, string>();
					foreach(KeyValuePair<string,string> entry in lParam){
						m_RequestData.lParams.Add(entry.Key.ToString(), entry.Value.ToString());
					}
					
				}
				
			}
			
			
			if(pRequestRaw != null){
				JsonObjectHelper pRequestResonse = new JsonObjectHelper(pRequestRaw);
				string sResultCode = pRequestResonse.GetString("resultcode");
				 // An empty or missing code becomes -1 cast to the enum. Any other text must be a
				 // name Enum.Parse accepts, or it throws.
				 m_RequestResponse.ResultCode = string.IsNullOrEmpty(sResultCode) ? (RenrenorWebRequestResponseCode)(-1) : (RenrenorWebRequestResponseCode)Enum.Parse(typeof(RenrenorWebRequestResponseCode), sResultCode);
                m_RequestResponse.sResponse = pRequestResonse.GetString("response");
			}
			
			
		}
	}
	
	public void LoadRequestFromFile(string sFileName ){
		string sData = FileUtility.LoadFile(sFileName);
		FromJson(sData);
		
	}
	/// <summary>
	/// Builds a call with no WWW whose result code has NotPassed added. The changed response is
	/// written back through the property.
	/// </summary>
	public static RenrenorWebRequest CreateFailureRequest(RenrenorWebRequestData pRequestData,params RenrenorWebRequestCallback[] pCallbacks){
		RenrenorWebRequest pWebRequest = new RenrenorWebRequest(pRequestData, pCallbacks);
		RenrenorWebRequestResponse pFailedResponse = pWebRequest.RequestResponse;
		pFailedResponse.ResultCode = pFailedResponse.ResultCode.Add(RenrenorWebRequestResponseCode.NotPassed);
		pWebRequest.RequestResponse = pFailedResponse;
		return pWebRequest;
		
	}
	
	public void Dump(){
		
		string sData = ToJson();
		// Act "buy" with id "123" gives "Request.buy.123.json". The tick-based id keeps files of
		// one action apart.
		string sFile = "Request." + m_RequestData.sAct + "." + m_sId + ".json" ;
		
		FileUtility.SaveFile(sFile, sData);
		
		string sListFileName = "requestlist.json";
		string sList = FileUtility.LoadFile(sListFileName);
		 
		Hashtable pTable = new Hashtable();
		// A missing list file starts a new list holding this file. A list that parses has this
		// file appended.
		if(sList == null){ 
 
			ArrayList pList = new ArrayList();
			pList.Add(sFile);
			pTable.Add("list", pList);
		}
		else
		{
			
			JsonObjectHelper pHelper = new JsonObjectHelper(sList);
			if(pHelper.IsInitialized()){
				ArrayList pList = pHelper.ToArray("list");
				pList.Add(sFile);
			
				
				pTable.Add("list", pList);
			}
				
			
			
		}
		FileUtility.SaveFile(sListFileName,MiniJSON.JsonEncode(pTable));
		
		
	}
	
   
	public void Log(string msg, int level = 1){
		
	}
}
