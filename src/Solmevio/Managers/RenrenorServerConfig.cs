/*
 * Holds one server's base URL, a test URL, a pattern and a tested flag, and builds request URLs
 * from an action name. Equality between two configs looks only at the base URL. Two parameterless
 * exception types sit alongside it.
 */
using System;
using UnityEngine;

namespace Solmevio.Managers
{
    public struct RenrenorServerConfig
    {
        private string sServerUrl;
        private string sTestUrl;
        private string sPattern;
        private bool bTested;

        public RenrenorServerConfig(string sServerUrl,string sPattern, string sTestUrl)
        {
            this.sServerUrl = sServerUrl;
            this.sPattern = sPattern;
            this.sTestUrl = sTestUrl;
            this.bTested = false;
        }

        public void Reset()
        {
            this.sServerUrl = string.Empty;
            this.sPattern = string.Empty;
            this.sTestUrl = string.Empty;
            this.bTested = false;
        }

        public bool IsNull()
        {
            // Compares against string.Empty, so Reset or an empty URL makes this true. A
            // default-constructed struct, whose fields are null, reports false.
            return (this.sServerUrl == string.Empty);
        }

        public string GetUrl(string sAct)
        {
            string sURL = string.Empty;
            // Example: with base "base", GetUrl("login") gives "base/login"; the exact action
            // "#test" returns the test URL instead, unchanged.
            if(sAct == "#test")
                sURL = this.sTestUrl;
            else
            {
                sURL = this.sServerUrl;
                sURL = sURL + "/" + sAct;
            }
            return sURL;	
        }

        public string GetServerUrl()
        {
            return this.sServerUrl;
        }

        public static bool operator==(RenrenorServerConfig c1, RenrenorServerConfig c2)
        {
            // Pattern, test URL and tested flag are ignored, so two configs with the same base URL
            // compare equal.
            if(c1.sServerUrl == c2.sServerUrl)
                return true;
            return false;
        }

        public static bool operator!=(RenrenorServerConfig c1, RenrenorServerConfig c2)
        {
            if(c1.sServerUrl != c2.sServerUrl)
                return true;
            return false;
        }
	}	

    class ServerNotTestedException : System.Exception
	{
		public ServerNotTestedException() {}
	}

    class ServersNotAvailableException : System.Exception
	{
		public ServersNotAvailableException() {}
	}
}
