/*
 * Holds one web request outcome: the action, the raw response text, a flag-style result code and
 * the Time.time it was built. Each query method tests one flag with Has, so several can be true at
 * once. IsExpired ages the response against its creation time.
 */
using Solmevio.Utils.Extensions;
using UnityEngine;

namespace Solmevio.Web
{
    public struct RenrenorWebRequestResponse
    {
        public RenrenorWebRequestResponseCode ResultCode;
        public string sAct;
        public string sResponse;
        public float fTime;

        public RenrenorWebRequestResponse(string sAct, string sResponse, RenrenorWebRequestResponseCode ResultCode = RenrenorWebRequestResponseCode.Undefined)
        {
            this.sAct = sAct;
            this.sResponse = sResponse;
            this.ResultCode = ResultCode;
            // Game time is used, so a change of Time.timeScale changes how fast a response
            // expires.
            this.fTime = Time.time;
        }

        public bool IsExpired(float fLifeTime = 10.0f)
        {
            // Example: built at 12.0 and checked at 22.5 with the default 10 gives 10.5, so it is
            // expired; a delta of exactly 10 is not.
            float fDelta = Time.time - fTime;
            if (fDelta > fLifeTime) return true;
            return false;
        }

        public bool Passed()
        {
            if (ResultCode.Has(RenrenorWebRequestResponseCode.Passed)) return true;
            return false;
        }

        public bool Completed()
        {
            if (ResultCode.Has(RenrenorWebRequestResponseCode.Completed)) return true;
            return false;
        }

        public bool IsRetry()
        {
            if (ResultCode.Has(RenrenorWebRequestResponseCode.Retry)) return true;
            return false;
        }

        public bool IsError()
        {
            if (ResultCode.Has(RenrenorWebRequestResponseCode.Error)) return true;
            return false;
        }

        public bool IsFatalError()
        {
            if (ResultCode.Has(RenrenorWebRequestResponseCode.FatalError)) return true;
            return false;
        }
    }
}
