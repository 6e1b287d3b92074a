/*
 * Runs web calls as a singleton component: a "#test" call checks a server, and then each call is
 * built, signed and compressed. Each call is either replayed from a short-lived cache or sent as a
 * WWW that a coroutine waits on. ProcessRequest classes every answer as passed, error or fatal.
 * Errors are retried or handed back, and passes are cached and handed to the named and per-call
 * listeners. Readiness from SetOnline and SetOffline gates CallWebServer, and Init supplies the
 * config that every call reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solmevio.Crypto;
using Solmevio.JSON;
using Solmevio.Patterns;
using Solmevio.Trigger;
using Solmevio.Utils.Extensions;
using Prime31;
using UnityEngine;
using Solmevio.Web;
using Solmevio.Managers;
 
public class RenrenorWebServiceBase: SingletonComponent<RenrenorWebServiceBase>, IRenrenorAsynchronousWebServer {
	/// <summary>
	/// Set by SetOnline and cleared by SetOffline or TestServer. While it is false, CallWebServer
	/// refuses every action except "#test".
	/// </summary>
	bool m_bReady;
	bool m_bRequestingReady;
	
	protected RenrenorWebServerConfig m_pConfig;
	protected RenrenorServerConfig m_pSelectedServer;
	
 
	
	public List<RenrenorServerConfig> Servers{
		get{return m_lServers;}
	}
	protected RenrenorCachedSignedTypeManager<RenrenorWebRequestResponse> m_CacheManager = new RenrenorCachedSignedTypeManager<RenrenorWebRequestResponse>();

	public RenrenorServerConfig Server {
		get{return m_pSelectedServer;}
		 
	}
	 
	public RenrenorCachedSignedTypeManager<RenrenorWebRequestResponse> CacheManager{
		get{return m_CacheManager;}
	}
	protected List<string> m_lMonitoredActions = new List<string>();
	public List<string> MonitoredActions{get{return m_lMonitoredActions;}}
	
	protected List<string> m_lNonCriticalActions = new List<string>();
	public List<string> NonCriticalActions{get{return m_lNonCriticalActions;}}
	
	
	 protected List<RenrenorServerConfig> m_lServers = new List<RenrenorServerConfig>();

	// The requests waiting for their answers, each with its routine, which a stop ends.
	protected List<RenrenorWebRequest> m_lRequests = new List<RenrenorWebRequest>();
	
	  protected Dictionary<string, RenrenorWebRequestCallback> m_lCallbacks = new Dictionary<string, RenrenorWebRequestCallback>();
	public Dictionary<string, RenrenorWebRequestCallback> Callbacks{ get{return m_lCallbacks;} set{m_lCallbacks = value;}}
	
 
	public void SetRequestDumpEnabledStatus(bool bEnable){ 
		m_bRequestDumpEnabled = bEnable;
	}
	
	public void SetCompressionUtility(IStringCompressionUtility pUtility){
		m_pCompressionUtility = pUtility;
	}
	
	/// <summary>
	/// Throws when no utility was set. ParseResponse calls it for every answer without a WWW error,
	/// so a utility must be set even with compression off.
	/// </summary>
	public IStringCompressionUtility GetCompressionUtility(){
		if(m_pCompressionUtility == null){
			throw new Exception("DEFAULT COMPRESSION UTILITY NOT SET");
		}
		return m_pCompressionUtility;
	}
	
	protected  bool m_bRequestDumpEnabled;
 
	
	
	 
	protected IStringCompressionUtility m_pCompressionUtility;

 
	public override void Awake() {
		base.Awake();
		m_pSelectedServer.Reset();
	
	
	}
	
 
	
	private void Start() {
		Log("Start",4);
		
	
	}
	
	
	 
	
	protected virtual void ShowLoadingScreen(){}
    protected virtual void CloseLoadingScreen(){}

	/// <summary>
	/// Signs the act, the raw values and the config secret with MD5. For example, act "buy" with
	/// values "7" and "x" hashes "buy7x" followed by the secret. Any sign method other than "md5"
	/// leaves the signature empty. The signature goes into the data, where the cache key uses it,
	/// and into a "sig" header.
	/// </summary>
	protected virtual void GenerateSignature(RenrenorWebRequest pRequest){
 
			string sSig = string.Empty;
			string sContext = pRequest.RequestData.sAct  + pRequest.RequestRaw;

			if (m_pConfig.sSignMethod == "md5")
			{
				sSig = RenrenorCryptoUtility.ToMD5(sContext + m_pConfig.sSecret);
			}

		pRequest.SetSignature(sSig);
		pRequest.AddHeader("sig", sSig);
		
	}


	protected virtual string GenerateSignature(string sJson ){
		 
			string sSig = string.Empty;
			string sContext = sJson;

			if (m_pConfig.sSignMethod == "md5")
			{
				sSig = RenrenorCryptoUtility.ToMD5(sContext + m_pConfig.sSecret);
			}

		return sSig;
		
	}
	
	 
	/// <summary>
	/// Closes a loading screen this call opened. It then either sends the call again on the
	/// selected server, or gives up and fires the finish listeners with the error result.
	/// </summary>
	protected virtual void OnRequestError(RenrenorWebRequest pRequest){
	  Log("OnRequestError [" + pRequest.RequestData.sAct + "]: " + pRequest.ToString() + ". Error: " + pRequest.RequestResponse.sResponse, 2, true);
		RenrenorWebRequestResponse pResponse = pRequest.RequestResponse;
         
		
		if(pRequest.RequestData.bCloseLoadScreen && pRequest.ShowingLoading){
		  CloseLoadingScreen();
		}
		
		if(pRequest.CanAutoRetry()){
			Log("auto retry",4);
			// The code becomes Retry and a new WWW exists before OnRetry listeners see the call.
			// The routine is stored before it starts so a timeout can stop it.
			pRequest.PrepareToRetry();
			pRequest.CreateRequest(m_pSelectedServer);
			
			
			TriggerCallback(RenrenorWSStandardCallback.OnRetry.ToString(), pRequest);
			IEnumerator pRetryRoutine = WaitRequestResponse(pRequest);
			pRequest.SetRequestRoutine(pRetryRoutine);
			StartCoroutine(pRetryRoutine);
		}
		else{
		
		
			
			
			TriggerCallback(RenrenorWSStandardCallback.OnRequestFinish.ToString(), pRequest);
			
			 pRequest.Callback();
		}
		
		
		
	}
	protected virtual void OnRequestResponseReceived(RenrenorWebRequest pRequest ){
		RenrenorWebRequestResponse pResult = pRequest.RequestResponse;
		WWW www = pRequest.WWW; 
			if (www.error == null) {
				
				
				pResult.sResponse = ParseResponse(www);
			
			}
			
		  pRequest.RequestResponse = pResult;
		
		
	}
	
	/// <summary>
	/// A failed test runs TestServer again, which asks RefreshServer for another selection. A
	/// passed test marks the service online before OnTestServer listeners run.
	/// </summary>
	protected void OnTestServerDone(RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse){
		m_bRequestingReady = false;
 
		if(!pResponse.Passed()){ //if failed then probably has been connected to the wrong server
			TestServer();
			return;
		}

		
		SetOnline();
		   
		TriggerCallback(RenrenorWSStandardCallback.OnTestServer.ToString(), pRequest, pResponse);
		
		
		
	}
	 
	/// <summary>
	/// Compresses each form value longer than the config's minimum: with a minimum of 200, a
	/// 500-character value is compressed and a 50-character one is not. The raw string, and so the
	/// signature, keep the uncompressed values.
	/// </summary>
	protected virtual void CompressTheRequest(RenrenorWebRequest pRequest){

       int iCounter = 0;
        Dictionary < string, string> lData = new Dictionary<string, string>();
		foreach (KeyValuePair<string, string> item in pRequest.FormData)
		{
            string sValue = item.Value;
            string sKey = item.Key;
			if (sValue.Length > m_pConfig.fDefaultMinSizeCompression)
			{
                sValue = GetCompressionUtility().Compress(sValue);
                lData.Add(sKey, sValue);
				++iCounter;
			}

		}
        // Changes are written in a second pass because a Dictionary can't change while it is being
        // enumerated.
        foreach (KeyValuePair<string, string> item in lData)
        {
            string sValue = item.Value;
            string sKey = item.Key;
            pRequest.FormData[sKey] = sValue;
        }

		// The "b" header tells how many values were compressed, or "0" when none were.
		pRequest.AddHeader("b",iCounter.ToString());

		

	}

	/// <summary>
	/// Without a WWW error, returns the text, uncompressing it first if the utility reports it as
	/// compressed. With an error, returns the error message.
	/// </summary>
	protected virtual string ParseResponse(WWW www){
		 
		 string sError = string.Empty;
		if (www.error == null) {
            string sResponse = www.text;
            if(GetCompressionUtility().IsCompressed(sResponse))
            {
             sResponse =  GetCompressionUtility().UnCompress(sResponse);
            }
            return sResponse;
		} else {
            sError = www.error;
        }

		return sError;

		
	}
	
	
	protected void TriggerCallback(string sCallbackName, RenrenorWebRequestData pRequestData, RenrenorWebRequestResponse pResponse){
		// Names with no listener, or with a null one, are ignored.
		if(Callbacks.ContainsKey(sCallbackName)){
			RenrenorWebRequestCallback pCallback = Callbacks[sCallbackName];
			if(pCallback != null){
				Callbacks[sCallbackName](pRequestData, pResponse);
			}
			
		}
	}

	protected void TriggerCallback(string sCallbackName, RenrenorWebRequest pRequest){
		 
		TriggerCallback( sCallbackName,  pRequest.RequestData,  pRequest.RequestResponse);
	}
	
	/// <summary>
	/// Caches the answer under its act and signature, fires OnRequestFinish, and then runs the
	/// call's own listeners. Only after them does it close a loading screen the call opened.
	/// </summary>
	protected void OnRequestResponseDone(RenrenorWebRequest pRequest ){
		
		m_CacheManager.CacheIt(pRequest.RequestData.sAct, pRequest.RequestData.sSignature, pRequest.RequestResponse);
		
		
		
		 
		TriggerCallback(RenrenorWSStandardCallback.OnRequestFinish.ToString(), pRequest);
		
		
		
		 pRequest.Callback();

         if (pRequest.RequestData.bCloseLoadScreen && pRequest.ShowingLoading)
         {
             CloseLoadingScreen();
         }
	
		
		
		
		
	}
	 
	/// <summary>
	/// Polls every 0.1 s of real time and shows the loading screen once the call has run over 0.1 s
	/// without completing. It shows the screen at most once, and stops if the answer comes first.
	/// </summary>
	IEnumerator MayShowLoading(RenrenorWebRequest pRequest){
		
		while(true){
			if(pRequest.RequestResponse.Completed()){
				break;
			}
			
			
			if(pRequest.MayShowLoading(0.1f)){
				pRequest.ShowingLoading = true;
				ShowLoadingScreen();
				break;
			}
			
			
			yield return new WaitForSecondsRealtime(0.1f);
		
		}
	
	}
	
    /// <summary>
    /// Stamps the time, stores the text and adds Completed. It then classes the answer, sends it to
    /// OnRequestError or to the success handlers, and dumps it afterwards when dumping is enabled.
    /// </summary>
    protected virtual void ProcessRequest(RenrenorWebRequest pRequest, string sResponseData) {
		
		
		
		WWW request = pRequest.WWW;
		RenrenorWebRequestResponse pResult = pRequest.RequestResponse;
       pResult.fTime = UnityEngine.Time.time;
				
                pResult.sResponse = sResponseData;
				
				pResult.ResultCode = pResult.ResultCode.Add(RenrenorWebRequestResponseCode.Completed); //just to make sure we know that its done.
				
				 // Expiry wins: an expired call is an error with "EXPIRED" whatever the WWW holds.
				 // Otherwise, a WWW error becomes the error text.
				 if(!pRequest.Expired && request.error != null){
					   
                   
                
                    pResult.ResultCode = pResult.ResultCode.Add(RenrenorWebRequestResponseCode.Error); //this is the first level check  server is disconnected
                    pResult.sResponse = request.error;

                } else if(pRequest.Expired){
					 
                    pResult.ResultCode = pResult.ResultCode.Add(RenrenorWebRequestResponseCode.Error); //this is the first level check  server is disconnected
                    pResult.sResponse ="EXPIRED";

				
				}
				else {
					
					 
					
					// A body starting "[ERROR]" is marked both Error and FatalError, so
					// CanAutoRetry refuses to retry it.
					if(request.text.StartsWith("[ERROR]")){
							pResult.ResultCode = pResult.ResultCode.Add(RenrenorWebRequestResponseCode.Error); //this is the secondary root check . past the first part of server check.This means that a fatal error happened
							pResult.ResultCode = pResult.ResultCode.Add(RenrenorWebRequestResponseCode.FatalError); //this is the secondary root check . past the first part of server check.This means that a fatal error happened
						    pResult.sResponse = sResponseData;
					}
					else{
						pResult.ResultCode = pResult.ResultCode.Add(RenrenorWebRequestResponseCode.Passed);  
					}
				}
				
				
				
				
				pRequest.RequestResponse = pResult;
				
			
				if(pResult.IsError()){
					 
					OnRequestError(pRequest);
				}
				else{
                   
                    
					
					OnRequestResponseReceived(pRequest);
					OnRequestResponseDone(pRequest);
				}
				
				if(m_bRequestDumpEnabled){
					pRequest.Dump();
				}
		
		
		
		
	}
	
	
	/// <summary>
	/// Counts whole seconds of real time. Once the count passes fTimeOut, it stops the waiting
	/// routine and processes the call as expired. The count rises before each wait, so with
	/// fTimeOut 3, expiry comes after the fourth second.
	/// </summary>
	IEnumerator HandleTimeout(RenrenorWebRequest pRequest, IEnumerator pRoutine){
		float fElapsedTime = 0;
		while(true){
			
			fElapsedTime ++;
			yield return new WaitForSecondsRealtime(1f);
			
			
			if(fElapsedTime > pRequest.RequestData.fTimeOut){
				
				StopCoroutine(pRoutine);
				pRequest.Expired = true;
				ProcessRequest(pRequest,"EXPIRED");
				yield break;
			}
			
			
		}
	}
	  
	 
	 
	IEnumerator WaitRequestResponse(RenrenorWebRequest pRequest) {
		
		if(m_bRequestDumpEnabled){
			pRequest.Dump();
		}
		
		IEnumerator pTimeOutHandler = null;
		
		// No timeout is armed unless fTimeOut is positive and the routine was stored on the call
		// before this coroutine started.
		if(pRequest.RequestData.fTimeOut > 0 &&  pRequest.GetRequestRoutine() != null){
			
				pTimeOutHandler = HandleTimeout(pRequest, pRequest.GetRequestRoutine());
				StartCoroutine(pTimeOutHandler);
		}
		 

    	WWW request = pRequest.WWW;
		
		if(pRequest.RequestData.bShowLoadScreen){
			StartCoroutine(MayShowLoading(pRequest));
		}
		
		 yield return request;
		
		 
		// Stopping the watcher here keeps a late timeout from processing the call a second time.
		if(pTimeOutHandler != null){
			StopCoroutine(pTimeOutHandler);
		}
		
		string sResponseData = ParseResponse(request);
		 
		ProcessRequest(pRequest,sResponseData);
    }
	 
	/// <summary>
	/// Stands in for the network wait when a cached answer is reused. After 0.1 s it runs the
	/// success path, which caches the answer again.
	/// </summary>
	IEnumerator SimulateRequest(RenrenorWebRequest pRequest) {
		 
		yield return new WaitForSecondsRealtime(0.1f);
		Log("SimulateRequest:" + pRequest.RequestData.sAct + " sig: " + pRequest.RequestData.sSignature + " " + pRequest.RequestRaw ,4);
		
		OnRequestResponseDone(pRequest);
		
	}

	/// <summary>
	/// Adds the config's default parameters, signs, and then compresses, so the signature covers
	/// the uncompressed values. A cached answer under the same act and signature is replayed unless
	/// IsExpired(10) is true; in that case the action's cache is cleared instead. Otherwise the WWW
	/// is created on the selected server and its waiting routine is started. The call is returned
	/// either way, and ServerNotTestedException is thrown when the service is not ready, except for
	/// "#test".
	/// </summary>
	public virtual RenrenorWebRequest CallWebServer(RenrenorWebRequestData pData, params RenrenorWebRequestCallback[] pCallbacks){
		 
		 
		 if(!IsReady() && pData.sAct != "#test"){ 
		 	throw new ServerNotTestedException();
		 }
		 
		RenrenorWebRequest pRequest = new RenrenorWebRequest( pData,  pCallbacks);
		
		
		
		pRequest.AddParameters(m_pConfig.lDefaultParams);
		
		
		if(m_pConfig.bSignedRequestEnabled){
			 GenerateSignature(pRequest);
		}
		
		if(m_pConfig.bCompressionEnabled){
			 CompressTheRequest(pRequest);
		}
		 m_CacheManager.CheckClearCacheTriggers(pRequest.RequestData.sAct);
		
		RenrenorWebRequestResponse pCachedResponse;
		bool bFound = m_CacheManager.TryGetValue(pRequest.RequestData.sAct,pRequest.RequestData.sSignature,out pCachedResponse);
		if(bFound){ 
		 //cache expires in 10 seconds
			if(!pCachedResponse.IsExpired(10)){
				pRequest.RequestResponse = pCachedResponse;
				//use a simulator to emulate the process
				StartCoroutine(SimulateRequest(pRequest));
				return pRequest;
			}
			else{
				m_CacheManager.ClearCache(pRequest.RequestData.sAct);
			}
		}
		
		
 
		
		
		pRequest.CreateRequest(Server);
		 
 
		 
		
		IEnumerator pRequestRoutine = WaitRequestResponse(pRequest);
		pRequest.SetRequestRoutine(pRequestRoutine);
		m_lRequests.RemoveAll(p => p.RequestResponse.Completed());
		m_lRequests.Add(pRequest);
		
		 StartCoroutine(pRequestRoutine);
		return pRequest;
	}

	
	
	
	 

	public void AddServer(RenrenorServerConfig pServer) {
		if(!Servers.Contains(pServer)){
				Servers.Add(pServer);
		}
		
		
	}

	public void ClearServers() {
		Servers.Clear();
		m_pSelectedServer.Reset();
	}

	// Its requests wait no more for their answers: their routines end.
	public void StopRequest(string sAct) {
		foreach(RenrenorWebRequest pRequest in m_lRequests.FindAll(p => p.RequestData.sAct == sAct && !p.RequestResponse.Completed())){
			m_lRequests.Remove(pRequest);
			StopCoroutine(pRequest.GetRequestRoutine());
			if(pRequest.RequestData.bCloseLoadScreen && pRequest.ShowingLoading){
				CloseLoadingScreen();
			}
		}
	}

	// Every routine of this service is a request's (its answer, its timeout, its loading screen): none goes on.
	public void StopAllRequests() {
		StopAllCoroutines();
		m_lRequests.Clear();
		CloseLoadingScreen();
	}

	public void Init(RenrenorWebServerConfig pConfig) {
		m_pConfig = pConfig;
	}
	
	
	/// <summary>
	/// Marks the service ready and selects the first server. An empty list makes the index throw.
	/// </summary>
	public void OnRequestResponse(RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse){
		m_bReady = true;
		m_pSelectedServer = Servers[0];
	}


	/// <summary>
	/// With no selection and servers listed, picks the first server. Otherwise it picks the first
	/// server that differs from the selection when that server's index is above 0, and clears the
	/// selection if not. For example, with servers A and B and A selected, B is picked.
	/// </summary>
	public void RefreshServer(bool bReset=false){
		if(bReset){
			  m_pSelectedServer.Reset();
		}
		
		
         
		if(m_pSelectedServer.IsNull() && Servers.Count > 0){
			m_pSelectedServer = Servers[0];
		}
		else{

             int iCandidateIndex = -1;
             for(int i = 0 ; i < Servers.Count ; i++){
                  if(m_pSelectedServer == Servers[i] ){
                  	continue;
				  }
				  iCandidateIndex = i;
				  break;
			 }

			if(iCandidateIndex>0){
				 
				m_pSelectedServer = Servers[iCandidateIndex];
			}
			else{
				
         
				m_pSelectedServer.Reset();
			}
		    
		}
		 
		 
	
	}
	
	/// <summary>
	/// Marks the service not ready and refreshes the selection. With a server selected, it sends a
	/// "#test" call answered by OnTestServerDone and then the given listener, and returns true.
	/// With none selected, it fires OnTestServer with a NotPassed response and returns false.
	/// </summary>
	public bool TestServer(RenrenorWebRequestCallback pCallback = null) {
		 m_bRequestingReady = true;
		 
		m_bReady = false;
		RefreshServer(false);
		 
		if (!m_pSelectedServer.IsNull()) {

			CallWebServer(new RenrenorWebRequestData("#test", null, false, false, false, 1,true, true, 3f),
			new RenrenorWebRequestCallback(this.OnTestServerDone) ,
			pCallback
			 

			);

		   return true;
	     }
		
		 
		m_bRequestingReady = false;
		
		TriggerCallback(RenrenorWSStandardCallback.OnTestServer.ToString(), new RenrenorWebRequestData(), new RenrenorWebRequestResponse("test","false",RenrenorWebRequestResponseCode.NotPassed));
		 
		
		return false;
	}


	
	/// <summary>
	/// Sends a "#test" call answered only by the given listener, without changing readiness or the
	/// selection.
	/// </summary>
	public void PingServer(RenrenorWebRequestCallback pCallback) {
		 
 
 
			 

			CallWebServer(new RenrenorWebRequestData("#test", null, false, false, false, 1,true, true, 3f),
			 
			 pCallback
			 

			);

		 
	     
		 
	 
	}
	
 

	public  void PingServerWithResult(System.Action<bool> delOnResult) {

    CallWebServer(new RenrenorWebRequestData("#test", null, false, false, false, 1, true, true, 3f),
    (RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse) =>
    {
        bool bIsConnected = false;
        if (pResponse.Passed())
        {
            bIsConnected = true;
        }

        delOnResult(bIsConnected);

    }
    );
}

	/// <summary>
	/// The first listener registered under a name stays; later ones for that name are ignored.
	/// </summary>
	public void SetCallbacks(string sCallbackName, RenrenorWebRequestCallback pCallback) {
		
			
			if(!Callbacks.ContainsKey(sCallbackName)){
				Callbacks.Add(sCallbackName, pCallback);
				
			}
			
	
	}

	public virtual bool IsReady() {
		return m_bReady;
	}

	public virtual bool IsCheckingConnection()
	{
		return m_bRequestingReady;
	}
	/// <summary>
	/// Falls back to the first server, or clears the selection when no servers exist.
	/// OnServerStatusChange fires only when going from ready to not ready, while OnSetOffline fires
	/// every time.
	/// </summary>
	public void SetOffline(){
		
		if(Servers.Count > 0 ){
			m_pSelectedServer = Servers[0];
		}
		else{
			m_pSelectedServer.Reset();
		}
		if(m_bReady ){
			m_bReady = false;
			RenrenorTriggerManager.TriggerEvent(RenrenorWebServiceEvents.OnServerStatusChange.ToString(),true, false);
		}
		m_bReady = false;
		RenrenorTriggerManager.TriggerEvent(RenrenorWebServiceEvents.OnSetOffline.ToString());
	}
	
	/// <summary>
	/// OnServerStatusChange fires only when coming from not ready, while OnSetOnline fires every
	/// time.
	/// </summary>
	public void SetOnline(){
		
		if(!m_bReady ){
			m_bReady = true;
			RenrenorTriggerManager.TriggerEvent(RenrenorWebServiceEvents.OnServerStatusChange.ToString(),false, true);
		}
		m_bReady = true;
		RenrenorTriggerManager.TriggerEvent(RenrenorWebServiceEvents.OnSetOnline.ToString());
	}

	public void Log(string msg, int level = 4 , bool bError = false) {
		
		if(bError){
    		Debug.LogError ("[WS] " + msg);
		}
	}
}
