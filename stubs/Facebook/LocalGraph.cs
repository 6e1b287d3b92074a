// Stand-in for the Facebook Graph service (outside sign-in service, not available here): one local user, the requests it sent and its posts, kept in memory.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    internal static class LocalGraph
    {
        internal const string UserId = "100000000000001";
        internal const string UserName = "Local Player";

        private static readonly JsonSerializerOptions m_pJsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly List<string> m_lPermissions = new List<string>();
        private static readonly Dictionary<string, List<string>> m_dRequests = new Dictionary<string, List<string>>();
        private static int m_iLastId;

        internal static string Json(object pValue)
        {
            return JsonSerializer.Serialize(pValue, m_pJsonOptions);
        }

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
            return Json(new Dictionary<string, object>
            {
                { "user_id", UserId },
                { "access_token", UserId + "|local" },
                { "granted_permissions", m_lPermissions }
            });
        }

        /// <summary>
        /// A request goes to the ids given. Without ids the friend picker would open, and the
        /// local user has no friends to pick, so the dialog ends cancelled.
        /// </summary>
        internal static LocalResult SendRequest(string[] vTo)
        {
            if (!FB.IsLoggedIn)
                return LocalResult.Fail("User is not logged in");
            if (vTo == null || vTo.Length == 0)
                return LocalResult.Ok(Json(new Dictionary<string, object> { { "cancelled", true } }));
            string sId = NextId();
            m_dRequests[sId] = new List<string>(vTo);
            return LocalResult.Request(sId, m_dRequests[sId]);
        }

        internal static LocalResult Post(string sToId)
        {
            if (!FB.IsLoggedIn)
                return LocalResult.Fail("User is not logged in");
            string sOwner = string.IsNullOrEmpty(sToId) ? UserId : sToId;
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
            if (eMethod == HttpMethod.GET && vParts[0] == UserId)
            {
                if (vParts.Length == 1)
                    return LocalResult.Ok(Json(UserFields(sFields)));
                if (vParts.Length == 2 && vParts[1] == "picture")
                    return LocalResult.Picture(new Texture2D(50, 50, TextureFormat.RGBA32, false));
                if (vParts.Length == 2 && vParts[1] == "friends")
                    return LocalResult.Ok(Json(new Dictionary<string, object> { { "data", new object[0] }, { "summary", new Dictionary<string, int> { { "total_count", 0 } } } }));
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
            foreach (KeyValuePair<string, List<string>> pRequest in m_dRequests)
            {
                if (!pRequest.Value.Contains(UserId))
                    continue;
                Dictionary<string, string> dFrom = new Dictionary<string, string> { { "id", UserId }, { "name", UserName } };
                lRequests.Add(new Dictionary<string, object> { { "id", pRequest.Key + "_" + UserId }, { "from", dFrom } });
            }
            return lRequests;
        }

        private static LocalResult DeleteRequest(string sId)
        {
            int iSplit = sId.IndexOf('_');
            string sRequest = iSplit >= 0 ? sId.Substring(0, iSplit) : sId;
            List<string> lTo;
            if (!m_dRequests.TryGetValue(sRequest, out lTo))
                return LocalResult.Fail("Unknown request: " + sId);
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
    }
}
