// Stand-in for the Facebook Graph service (outside sign-in service, not available here): one local user with one friend who plays the game, the app requests between them and the user's posts, kept in memory.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Stand-in only: a test sends the local user an app request in the place of the friend's game.
    /// </summary>
    public static class TestGraph
    {
        public static void SendRequestFromFriend(string message, OGActionType actionType, string data)
        {
            LocalGraph.SendRequestFromFriend(message, actionType, data);
        }
    }

    internal static class LocalGraph
    {
        internal const string UserId = "100000000000001";
        internal const string UserName = "Local Player";
        internal const string FriendId = "100000000000002";
        internal const string FriendName = "Friend Player";

        private static readonly JsonSerializerOptions m_pJsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly List<string> m_lPermissions = new List<string>();
        private static readonly Dictionary<string, Request> m_dRequests = new Dictionary<string, Request>();
        private static int m_iLastId;

        internal static string Json(object pValue)
        {
            return JsonSerializer.Serialize(pValue, m_pJsonOptions);
        }

        /// <summary>
        /// Every permission passed in is granted and kept for the rest of the run; unlike a
        /// Facebook login, where the user may decline some, none is ever refused here.
        /// </summary>
        internal static void Grant(IEnumerable<string> permissions)
        {
            if (permissions == null)
                return;
            foreach (string sPermission in permissions)
            {
                if (!m_lPermissions.Contains(sPermission))
                    m_lPermissions.Add(sPermission);
            }
        }

        internal static string LoginJson()
        {
            // The access token is a fixed text built from the user id, not one issued by Facebook,
            // so it can't be used against the real Graph API.
            return Json(new Dictionary<string, object>
            {
                { "user_id", UserId },
                { "access_token", UserId + "|local" },
                { "granted_permissions", m_lPermissions }
            });
        }

        /// <summary>
        /// A request goes to the ids given. Without ids the friend picker would open: there is no dialog, and the local
        /// user picks every friend. The request keeps its message, data and action.
        /// </summary>
        internal static LocalResult SendRequest(string[] vTo, string sMessage, OGActionType? eAction, string sData)
        {
            if (!FB.IsLoggedIn)
                return LocalResult.Fail("User is not logged in");
            List<string> lTo = vTo == null || vTo.Length == 0 ? new List<string> { FriendId } : new List<string>(vTo);
            string sId = NextId();
            m_dRequests[sId] = new Request { From = UserId, To = lTo, Message = sMessage, Action = eAction, Data = sData };
            return LocalResult.Request(sId, lTo);
        }

        /// <summary>
        /// The friend's own game sends the local user a request (what a test does in the friend's place).
        /// </summary>
        internal static void SendRequestFromFriend(string sMessage, OGActionType? eAction, string sData)
        {
            m_dRequests[NextId()] = new Request { From = FriendId, To = new List<string> { UserId }, Message = sMessage, Action = eAction, Data = sData };
        }

        internal static LocalResult Post(string sToId)
        {
            if (!FB.IsLoggedIn)
                return LocalResult.Fail("User is not logged in");
            string sOwner = string.IsNullOrEmpty(sToId) ? UserId : sToId;
            // Nothing is published: the post id is only the owner's id joined to a local counter,
            // for example "100000000000001_7".
            return LocalResult.Ok(Json(new Dictionary<string, object> { { "post_id", sOwner + "_" + NextId() } }));
        }

        /// <summary>
        /// Answers "me" (fields id, name), "{id}/picture", "me/friends", "me/apprequests"
        /// and DELETE of a request id ("{request}" or "{request}_{user}").
        /// </summary>
        internal static LocalResult Call(string sQuery, HttpMethod eMethod)
        {
            string sPath = sQuery ?? string.Empty;
            string sFields = null;
            int iQuery = sPath.IndexOf('?');
            if (iQuery >= 0)
            {
                foreach (string sPair in sPath.Substring(iQuery + 1).Split('&'))
                {
                    if (sPair.StartsWith("fields="))
                        sFields = System.Uri.UnescapeDataString(sPair.Substring("fields=".Length));
                }
                sPath = sPath.Substring(0, iQuery);
            }
            string[] vParts = sPath.Trim('/').Split('/');
            if (vParts[0] == "me")
            {
                if (!FB.IsLoggedIn)
                    return LocalResult.Fail("An active access token must be used to query information about the current user.");
                vParts[0] = UserId;
            }

            if (eMethod == HttpMethod.DELETE && vParts.Length == 1)
                return DeleteRequest(vParts[0]);
            // Either known id gets a new blank 50x50 texture, where Facebook serves the person's
            // profile picture; any other id falls through to the unsupported answer.
            if (eMethod == HttpMethod.GET && vParts.Length == 2 && vParts[1] == "picture" && (vParts[0] == UserId || vParts[0] == FriendId))
                return LocalResult.Picture(new Texture2D(50, 50, TextureFormat.RGBA32, false));
            if (eMethod == HttpMethod.GET && vParts[0] == UserId)
            {
                if (vParts.Length == 1)
                    return LocalResult.Ok(Json(UserFields(sFields)));
                if (vParts.Length == 2 && vParts[1] == "friends")
                {
                    // The friend list is fixed, one friend with a total_count of 1, whatever
                    // fields or paging the query asks for, where Facebook lists the user's friends
                    // who also use the app.
                    Dictionary<string, string> dFriend = new Dictionary<string, string> { { "id", FriendId }, { "name", FriendName } };
                    return LocalResult.Ok(Json(new Dictionary<string, object> { { "data", new object[] { dFriend } }, { "summary", new Dictionary<string, int> { { "total_count", 1 } } } }));
                }
                if (vParts.Length == 2 && vParts[1] == "apprequests")
                    return LocalResult.Ok(Json(new Dictionary<string, object> { { "data", RequestsToMe() } }));
            }
            return LocalResult.Fail("Unsupported " + eMethod + " request: " + sQuery);
        }

        private static Dictionary<string, string> UserFields(string sFields)
        {
            Dictionary<string, string> dUser = new Dictionary<string, string>();
            foreach (string sField in string.IsNullOrEmpty(sFields) ? new[] { "id", "name" } : sFields.Split(','))
            {
                if (sField == "id")
                    dUser[sField] = UserId;
                else if (sField == "name")
                    dUser[sField] = UserName;
            }
            return dUser;
        }

        private static List<object> RequestsToMe()
        {
            List<object> lRequests = new List<object>();
            foreach (KeyValuePair<string, Request> pRequest in m_dRequests)
            {
                if (!pRequest.Value.To.Contains(UserId))
                    continue;
                Dictionary<string, string> dFrom = new Dictionary<string, string> { { "id", pRequest.Value.From }, { "name", pRequest.Value.From == UserId ? UserName : FriendName } };
                Dictionary<string, object> dRequest = new Dictionary<string, object> { { "id", pRequest.Key + "_" + UserId }, { "from", dFrom }, { "message", pRequest.Value.Message } };
                if (!string.IsNullOrEmpty(pRequest.Value.Data))
                    dRequest["data"] = pRequest.Value.Data;
                if (pRequest.Value.Action != null)
                    dRequest["action_type"] = pRequest.Value.Action.Value.ToString().ToLowerInvariant();
                lRequests.Add(dRequest);
            }
            return lRequests;
        }

        private static LocalResult DeleteRequest(string sId)
        {
            int iSplit = sId.IndexOf('_');
            string sRequest = iSplit >= 0 ? sId.Substring(0, iSplit) : sId;
            Request pRequest;
            if (!m_dRequests.TryGetValue(sRequest, out pRequest))
                return LocalResult.Fail("Unknown request: " + sId);
            List<string> lTo = pRequest.To;
            if (iSplit >= 0)
                lTo.Remove(sId.Substring(iSplit + 1));
            if (iSplit < 0 || lTo.Count == 0)
                m_dRequests.Remove(sRequest);
            return LocalResult.Ok(Json(new Dictionary<string, object> { { "success", true } }));
        }

        private static string NextId()
        {
            return (++m_iLastId).ToString();
        }

        private class Request
        {
            public string From;
            public List<string> To;
            public string Message;
            public OGActionType? Action;
            public string Data;
        }
    }
}
