/*
 * Describes a web request by its action name, parameters, retry, timeout and load-screen options.
 * Describes a response by its result code and the game time at which it was built. The response
 * helpers test the code for single flags and measure the response's age against Time.time.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Solmevio.Types;
using Solmevio.Utils.Extensions;
namespace Solmevio.Managers
{
    public struct RenrenorWebRequestData
    {


            public string sAct;
            public Dictionary<string,string> lParams;
            public float fTimeOut;
            public bool bAutoRetry;
            public int iMaxAttempt;
            public bool bWaitRequestToRetry;
            public bool bShowLoadScreen;
            public bool bCloseLoadScreen;
            public bool bUsePost;
            public string sSignature;
            public object pCustomData;

            /// <summary>
            /// Defaults are automatic retry on, one attempt, POST, waiting before retry, no load
            /// screen and a timeout of -1. The signature starts empty and custom data null. pParams
            /// is stored by reference, so later changes to that dictionary show through here.
            /// </summary>
            public RenrenorWebRequestData(string sAct,Dictionary<string,string> pParams = null,bool bShowLoadScreen = false,bool bCloseLoadScreen = false,bool bAutoRetry = true,int iMaxAttempt = 1,bool bUsePost = true,bool bWaitRequestToRetry = true,float fTimeOut = -1)
            {
                this.sAct = sAct;
                this.lParams = pParams;
                this.bShowLoadScreen = bShowLoadScreen;
                this.bCloseLoadScreen = bCloseLoadScreen;
                this.bAutoRetry = bAutoRetry;
                this.iMaxAttempt = iMaxAttempt;
                this.bUsePost = bUsePost;
                this.bWaitRequestToRetry = bWaitRequestToRetry;
                this.sSignature = string.Empty;
                this.fTimeOut = fTimeOut;
                this.pCustomData = null;
            }

            public string ToString()
            {
                // Reports only the action, e.g. "Action:login".
                string sResult = "Action:" + this.sAct;
                return sResult;
            }
    }

    public struct RenrenorWebRequestResponse
    {
            public RenrenorWebRequestResponseCode ResultCode;
            public string sAct;
            public string sResponse;
            public float fTime;

            public RenrenorWebRequestResponse(string sAct,string sResponse,RenrenorWebRequestResponseCode ResultCode = RenrenorWebRequestResponseCode.Undefined)
            {
                this.sAct = sAct;
                this.sResponse = sResponse;
                this.ResultCode = ResultCode;
                // Time.time is seconds since the game started, so the timestamp and IsExpired work
                // in game time.
                this.fTime = Time.time;
            }

            public bool IsExpired(float fLifeTime = 10)
            {
                // Example: a response built at 3.0 and checked at 14.5 has 11.5 seconds elapsed,
                // above the default 10, so it is expired; exactly 10 is not.
                float fElapsedTime = Time.time - this.fTime;
                if(fElapsedTime > fLifeTime)
                    return true;
                return false;
            }

            public bool Passed()
            {
                // Each predicate tests one code through the Has extension rather than by equality
                // with ResultCode.
                if(this.ResultCode.Has(RenrenorWebRequestResponseCode.Passed))
                    return true;
                return false;
            }

            public bool Completed()
            {
                if(this.ResultCode.Has(RenrenorWebRequestResponseCode.Completed))
                    return true;
                return false;
            }

            public bool IsRetry()
            {
                if(this.ResultCode.Has(RenrenorWebRequestResponseCode.Retry))
                    return true;
                return false;
            }

            public bool IsError()
            {
                if(this.ResultCode.Has(RenrenorWebRequestResponseCode.Error))
                    return true;
                return false;
            }

            public bool IsFatalError()
            {
                if(this.ResultCode.Has(RenrenorWebRequestResponseCode.FatalError))
                    return true;
                return false;
            }
    }
    
}
