using System;
using System.Collections.Generic;
using System.Security;


namespace Solmevio.Web
{
    /// <summary>
    /// A value type: assigning or passing it copies the fields, so setting sSignature on a copy
    /// leaves the original's sSignature unchanged.
    /// </summary>
    public struct RenrenorWebRequestData
    {
        public string sAct;										// WebRequest action. Corresponds to the script to be called on the server
        public Dictionary<string, string> lParams;				// Custom parameters for this action - will be added to the body of the http POST request										
        public float fTimeOut;									// Timeout for this WebRequest. Overrides (if not left blank i.e. -1) the fDefaultTimeout defined in the WebServerConfig
        public bool bAutoRetry;									// If true, HNServices will reschedule a web request which has been accepted but timed out waiting for response. Useful for requests which we have guarantee of execution - but beware of countless retries / abuse.
        public int iMaxAttempt;									// Maximum retries before terminating the request and classifying it as a persistant error - useful if dealing sensitive information like real money transactions.
        public bool bWaitRequestToRetry;						// Should be true for grind-limited requests (boost, opening chest)
        public bool bShowLoadScreen;
        public bool bCloseLoadScreen;
        public bool bUsePost;									// Whether or not to use a POST request - prefer leaving this to true
        public string sSignature;								// Signature of this web request; HNServices takes care of signing for you if bSignedRequestEnabled is defined in the WebServerConfig
        public object pCustomData;


        /// <summary>
        /// pParams may be null and is stored by reference. Later changes the caller makes to that
        /// dictionary reach this request.
        /// </summary>
        public RenrenorWebRequestData( string sAct,
                                  Dictionary<string, string> pParams = null,
                                  bool bShowLoadScreen = false,
                                  bool bCloseLoadScreen = false,
                                  bool bAutoRetry = true,
                                  int  iMaxAttempt = 1, bool bUsePost = true,
                                  bool bWaitRequestToRetry = true,
                                  float fTimeOut = -1 )
        {    
            this.sAct                = sAct;                    
            this.lParams             = pParams;
            this.bShowLoadScreen     = bShowLoadScreen;
            this.bCloseLoadScreen    = bCloseLoadScreen;
            this.bAutoRetry          = bAutoRetry;
            this.iMaxAttempt         = iMaxAttempt;
            this.bUsePost            = bUsePost;
            this.bWaitRequestToRetry = bWaitRequestToRetry;
            // Starts empty rather than null, and pCustomData starts null for the caller to attach.
            this.sSignature          = string.Empty;
            this.fTimeOut            = fTimeOut;
            this.pCustomData         = null;
        }
        
        /// <summary>
        /// Only the action is printed. Parameters and signature stay out of the text.
        /// </summary>
        public override string ToString() { string sResult = "Action:" + sAct; return sResult; }
    }
}
