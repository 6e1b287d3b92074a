using System;
using System.Collections.Generic;
using Solmevio.Types;

namespace Solmevio.Social
{
    /// <summary>
    /// Module responsible for sending objects to friends and asking friends for them, as app
    /// requests with an action on the object.
    /// </summary>
    public class RenrenorFacebookObjectModule
    {
        protected RenrenorFacebook m_pRenrenorFacebook;

        public RenrenorFacebookObjectModule(RenrenorFacebook pRenrenorFacebook)
        {
            m_pRenrenorFacebook = pRenrenorFacebook;
        }

        public void SendObject(string sMessage, string sObjectId, string[] vFbIds, Action<string, string[]> delOnSent)
        {
            m_pRenrenorFacebook.GetRequestModule().SendRequest(RenrenorFBRequestType.Sent, sMessage, sObjectId, vFbIds, delOnSent);
        }

        public void AskForObject(string sMessage, string sObjectId, List<object> lFilters, Action<string, string[]> delOnAsked)
        {
            m_pRenrenorFacebook.GetRequestModule().SendRequest(RenrenorFBRequestType.AskFor, sMessage, sObjectId, lFilters, delOnAsked);
        }
    }
}
