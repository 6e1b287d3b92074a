// Stand-in for the Facebook SDK's FB entry point (Facebook.Unity; outside sign-in service, not available here): init, login, requests, graph calls and feed posts, all answered at once for one local user with no network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// The onHideUnity callback is never called here, whereas the Facebook SDK calls it when
        /// its own interface covers or uncovers the game; authResponse is ignored.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        /// <summary>
        /// Does nothing here, whereas the Facebook SDK logs an app activation event for the app.
        /// </summary>
        public static void ActivateApp()
        {
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        /// <summary>
        /// There is no login dialog: the local user grants what is asked.
        /// </summary>
        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LocalGraph.Grant(permissions);
            AccessToken.CurrentAccessToken = new AccessToken(LocalGraph.UserId);
            if (callback != null)
                callback(LocalResult.Ok(LocalGraph.LoginJson()));
        }

        public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            Answer(callback, LocalGraph.SendRequest(to, message, null, data));
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            Answer(callback, LocalGraph.SendRequest(null, message, actionType, data));
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            Answer(callback, LocalGraph.SendRequest(to, message, actionType, data));
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData = null)
        {
            Answer(callback, LocalGraph.Call(query, method));
        }

        /// <summary>
        /// The link, picture and text are ignored here and no share dialog opens, unlike the
        /// Facebook SDK.
        /// </summary>
        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            Answer(callback, LocalGraph.Post(toId));
        }

        private static void Answer<T>(FacebookDelegate<T> callback, LocalResult pResult) where T : IResult
        {
            if (callback != null)
                callback((T)(object)pResult);
        }
    }
}
