/*
 * Sends, reads and deletes app requests through the shared RenrenorFacebook object. Both
 * SendRequest overloads build the request the same way and differ only in recipients: explicit ids
 * or selector filters. They send an action with the object only when the type has an action name
 * and an object id is given, and each reply passes through OnSent. GetAppRequests and
 * DeleteRequest use Graph API calls and report through their callbacks. The class keeps no state
 * beyond that shared reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Solmevio.JSON;
using Solmevio.Types;

namespace Solmevio.Social
{
    /// <summary>
    /// Module responsible for app requests: sending them, reading the player's and deleting them.
    /// A sent request's callback gets the request id, empty when the player cancelled or "ERROR",
    /// and the ids it went to.
    /// </summary>
    public class RenrenorFacebookRequestModule
    {
        /// <summary>
        /// Every request goes through this object; the constructor sets it and nothing changes it
        /// afterwards.
        /// </summary>
        protected RenrenorFacebook m_pRenrenorFacebook;

        public RenrenorFacebookRequestModule(RenrenorFacebook pRenrenorFacebook)
        {
            m_pRenrenorFacebook = pRenrenorFacebook;
        }

        public void SendRequest(RenrenorFBRequestType eType, string sMessage, string sObjectId, string[] vFbIds, Action<string, string[]> delOnSent)
        {
            // When this is null, GetImplementation has already sent "ERROR" to delOnSent, so
            // returning is enough.
            IFBImplementation pImpl = GetImplementation(delOnSent);
            if (pImpl == null)
            {
                return;
            }

            // Example: Sent with object "42" goes out with action "Send". Sent with an empty
            // object id is a plain request, still tagged "Sent" in its data.
            string sActionType = GetActionType(eType);
            if (sActionType != null && !string.IsNullOrEmpty(sObjectId))
            {
                // sError is dropped here; OnSent decides from sResult alone.
                pImpl.AppRequest(sMessage, sActionType, sObjectId, vFbIds, eType.ToString(), string.Empty, (lTo, sResult, sError) => OnSent(delOnSent, lTo, sResult));
            }
            else
            {
                pImpl.AppRequest(sMessage, to: vFbIds, data: eType.ToString(), callback: (lTo, sResult, sError) => OnSent(delOnSent, lTo, sResult));
            }
        }

        /// <summary>
        /// Same branching as the id overload, except the player picks recipients through lFilters.
        /// </summary>
        public void SendRequest(RenrenorFBRequestType eType, string sMessage, string sObjectId, List<object> lFilters, Action<string, string[]> delOnSent)
        {
            IFBImplementation pImpl = GetImplementation(delOnSent);
            if (pImpl == null)
            {
                return;
            }

            string sActionType = GetActionType(eType);
            if (sActionType != null && !string.IsNullOrEmpty(sObjectId))
            {
                pImpl.AppRequest(sMessage, sActionType, sObjectId, filters: lFilters, data: eType.ToString(), callback: (lTo, sResult, sError) => OnSent(delOnSent, lTo, sResult));
            }
            else
            {
                pImpl.AppRequest(sMessage, filters: lFilters, data: eType.ToString(), callback: (lTo, sResult, sError) => OnSent(delOnSent, lTo, sResult));
            }
        }

        /// <summary>
        /// The callback gets the requests, or null when they could not be read.
        /// </summary>
        public void GetAppRequests(Action<FBRequest[]> delOnRequests)
        {
            m_pRenrenorFacebook.API("me/apprequests?fields=id,from,message,data,action_type", RenrenorFBApiMethod.GET, (string sResult, string sError) =>
            {
                // With no callback, the response is ignored.
                if (delOnRequests == null)
                {
                    return;
                }
                // Null marks a failed read, unlike an empty array for a reply with no "data".
                if (!string.IsNullOrEmpty(sError))
                {
                    delOnRequests(null);
                    return;
                }

                // A reply without a "data" array gives an empty result, not null.
                ArrayList lData = new JsonObjectHelper(sResult).ToArray("data");
                List<FBRequest> lRequests = new List<FBRequest>();
                if (lData != null)
                {
                    for (int i = 0; i < lData.Count; i++)
                    {
                        lRequests.Add(FBRequest.FromGraph(lData[i] as Hashtable));
                    }
                }
                delOnRequests(lRequests.ToArray());
            }, null);
        }

        /// <summary>
        /// The callback, if any, gets the request id and whether it was deleted.
        /// </summary>
        public void DeleteRequest(string sRequestId, Action<string, bool> delOnDeleted)
        {
            // The request id itself is used as the Graph path. Any non-empty error counts as not
            // deleted.
            m_pRenrenorFacebook.API(sRequestId, RenrenorFBApiMethod.DELETE, (string sResult, string sError) =>
            {
                if (delOnDeleted != null)
                {
                    delOnDeleted(sRequestId, string.IsNullOrEmpty(sError));
                }
            }, null);
        }

        /// <summary>
        /// Object requests go out with an action; other kinds are plain requests.
        /// </summary>
        protected static string GetActionType(RenrenorFBRequestType eType)
        {
            switch (eType)
            {
                case RenrenorFBRequestType.Sent:
                    return "Send";
                case RenrenorFBRequestType.AskFor:
                    return "AskFor";
                default:
                    return null;
            }
        }

        protected IFBImplementation GetImplementation(Action<string, string[]> delOnSent)
        {
            // An implementation is used only while IsAvailable reports true.
            IFBImplementation pImpl = m_pRenrenorFacebook.IsAvailable() ? m_pRenrenorFacebook.GetFBImplementation() : null;
            if (pImpl == null && delOnSent != null)
            {
                // Callers still get a reply, with null recipients, when no implementation exists.
                delOnSent("ERROR", null);
            }
            return pImpl;
        }

        protected static void OnSent(Action<string, string[]> delOnSent, IEnumerable<string> lTo, string sResult)
        {
            if (delOnSent == null)
            {
                return;
            }

            // "ERROR" is passed on as it is, with no recipients, and is not parsed.
            if (sResult == "ERROR")
            {
                delOnSent(sResult, null);
                return;
            }

            // The id is read from the reply's "request" field and is empty when that field is
            // missing.
            string sRequestId = new JsonObjectHelper(sResult).GetString("request", string.Empty);
            delOnSent(sRequestId, lTo != null ? lTo.ToArray() : null);
        }
    }
}
