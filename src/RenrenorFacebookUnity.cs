/*
 * Wraps the Facebook Unity SDK behind the IFBImplementation interface, so callers work with plain
 * delegates instead of SDK result types. Each public call forwards its arguments to the matching
 * FB method and gives the SDK a lambda. That lambda sends the result through a small per-operation
 * handler into one of the DefaultCallback overloads, which reduce it to raw text, a texture or a
 * recipient list, plus an error string. Init must run first, because it stores the init and
 * hide-unity delegates in fields that the SDK's later callbacks read. Login, requests, Graph calls
 * and feed sharing keep no state of their own between calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Solmevio.Types;

public class RenrenorFacebookUnity : IFBImplementation
{
    #region PRIVATE_FIELDS

    private System.Action m_delOnPostFeedFinish;
    private System.Action<string> m_delOnAlbumCheckFinish;
    private System.Action<string> m_delOnAlbumSearchFinish;
    private System.Action m_delOnFbInit;
    /// <summary>
    /// Set by Init and read by OnHideUnity on every visibility change; while it is null, those
    /// events are only logged.
    /// </summary>
    private System.Action<bool> m_delOnHideUnityDelegate;

    #endregion

    #region PRIVATE_METHODS

    #region EXAMPLE_DEBUG_METHODS

    public static void DebugVerifyExistingSession()
    {
    }

    public static void DebugLogin()
    {
    }

    public static void DebugLogout()
    {
    }

    #endregion

    #region LOGGER_METHODS
    private static void Log(string msg)
    {
    }

    private static void LogWarning(string msg)
    {
    }

    private static void LogError(string msg)
    {
    }
    #endregion

    #region BUILDIN CALLBACKS
    /// <summary>
    /// On success the callback gets the SDK's raw response text and the error value, which is null
    /// or empty at that point. On failure it gets the literal "ERROR" in place of the body, so
    /// callers can test either argument. A null callback means the result is dropped.
    /// </summary>
    private void DefaultCallback(System.Action<string, string> pCallback, IResult pResult)
    {
        if (pCallback != null)
        {
            if (string.IsNullOrEmpty(pResult.Error))
            {
                pCallback(pResult.RawResult, pResult.Error);
            }
            else
            {
                pCallback("ERROR", pResult.Error);
            }
        }
    }

    /// <summary>
    /// Same contract for Graph calls that return images: the texture on success, null on failure,
    /// with the error string alongside.
    /// </summary>
    private void DefaultCallback(System.Action<Texture2D, string> pCallback, IGraphResult pResult)
    {
        if (pCallback != null)
        {
            if (string.IsNullOrEmpty(pResult.Error))
            {
                pCallback(pResult.Texture, pResult.Error);
            }
            else
            {
                pCallback(null, pResult.Error);
            }
        }
    }

    /// <summary>
    /// For app requests, success passes the recipient IDs from the result's To field and the raw
    /// text, while failure passes null recipients and "ERROR".
    /// </summary>
    private void DefaultCallback(System.Action<IEnumerable<string>, string, string> pCallback,
                                 IAppRequestResult pResult)
    {
        if (pCallback != null)
        {
            if (string.IsNullOrEmpty(pResult.Error))
            {
                pCallback(pResult.To, pResult.RawResult, pResult.Error);
            }
            else
            {
                pCallback(null, "ERROR", pResult.Error);
            }
        }
    }
    #endregion

    #endregion

    #region IFBImplementation Implementation

    public bool IsLoggedIn
    {
        get { return FB.IsLoggedIn; }
    }

    public bool IsInitialized
    {
        get { return FB.IsInitialized; }
    }

    /// <summary>
    /// The init delegate is kept for a single use; authResponse is accepted but never passed to
    /// FB.Init.
    /// </summary>
    public void Init(System.Action initDelegate, System.Action<bool> onHideUnityDelegate = null, string authResponse = "")
    {
        // Both delegates are stored before FB.Init runs, so they are in place when the SDK calls
        // OnInitComplete or OnHideUnity.
        this.m_delOnFbInit = initDelegate;
        this.m_delOnHideUnityDelegate = onHideUnityDelegate;
        FB.Init(this.OnInitComplete, this.OnHideUnity, null);
    }

    private void OnInitComplete()
    {
        Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
        // The delegate is cleared after it runs, so a second completion notification does nothing;
        // another Init call is needed to register a new one.
        if (this.m_delOnFbInit != null)
        {
            this.m_delOnFbInit();
            this.m_delOnFbInit = null;
        }

    }

    private void OnHideUnity(bool isGameShown)
    {
        Log("Is game showing? " + isGameShown);

        // The hide-unity delegate is kept, so every show or hide event is forwarded.
        if (this.m_delOnHideUnityDelegate != null)
        {
            this.m_delOnHideUnityDelegate(isGameShown);
        }

    }

    public void ActivateApp()
    {
        FB.ActivateApp();
    }

    public void Logout()
    {
        FB.LogOut();
        DebugLogout();
    }

    public string UserId
    {
        get
        {
            // Reads the SDK's current access token directly, so this relies on a session existing
            // and belongs after a successful login.
            return AccessToken.CurrentAccessToken.UserId;
        }
    }

    public void LoginWithReadPermissions(List<string> permissions, System.Action<string, string> loginDelegate = null)
    {
        // Both login methods differ only in the SDK entry point; the login result is handed on as
        // a plain IResult, so it goes through the string overload of DefaultCallback.
        FB.LogInWithReadPermissions(permissions, 
            (ILoginResult result) => 
                {
                    OnLogin(loginDelegate, result);
                });
    }
       

    public void LoginWithPublishPermissions(List<string> permissions, System.Action<string, string> loginDelegate = null)
    {
        FB.LogInWithPublishPermissions(permissions, 
            (ILoginResult result) => 
                {
                    OnLogin(loginDelegate, result);
                });
    }

    private void OnLogin(System.Action<string, string> loginDelegate, IResult result)
    {
        DefaultCallback(loginDelegate, result);
    }

    public void AppRequest(string message, 
                            string[] to = null, 
                            List<object> filters = null, 
                            string[] excludeIds = null, 
                            int? maxRecipients = null, 
                            string data = "", 
                            string title = "", 
                            System.Action<IEnumerable<string>, string, string> callback = null)
    {
        // Sends to explicit recipients with optional filters and exclusions; the result goes to
        // OnRequestSent, which reports recipients, raw text and error.
        FB.AppRequest(message, to, filters, excludeIds, maxRecipients, data, title, 
                      (IAppRequestResult result) =>
        {
            OnRequestSent(callback, result);
        });
    }

    public void AppRequest(string message, 
                           string actionType, 
                           string objectId, 
                           List<object> filters = null, 
                           string[] excludeIds = null, 
                           int? maxRecipients = null, 
                           string data = "", 
                           string title = "", 
                           System.Action<IEnumerable<string>, string, string> callback = null)
    {
        OGActionType acType = OGActionType.SEND;
        // The match is exact and case-sensitive: "AskFor" selects ASKFOR, while "askfor", null or
        // any other text falls back to SEND.
        if (actionType == "AskFor")
        {
            acType = OGActionType.ASKFOR;
        }
        FB.AppRequest(message, acType, objectId, filters, excludeIds, maxRecipients, data, title,
                      (IAppRequestResult result) =>
        {
            OnRequestSent(callback, result);
        });
    }

    public void AppRequest(string message, 
                           string actionType, 
                           string objectId, 
                           string[] to, 
                           string data = "", 
                           string title = "", 
                           System.Action<IEnumerable<string>, string, string> callback = null)
    {
        OGActionType acType = OGActionType.SEND;
        if (actionType == "AskFor")
        {
            acType = OGActionType.ASKFOR;
        }
        // This overload targets explicit recipients and takes no filter, exclusion or
        // recipient-limit arguments.
        FB.AppRequest(message, acType, objectId, to, data, title,
                      (IAppRequestResult result) =>
        {
            OnRequestSent(callback, result);
        });
    }

    private void OnRequestSent(System.Action<IEnumerable<string>, string, string> callback, IAppRequestResult result)
    {
        DefaultCallback(callback, result);
    }

    public void API(string endpoint, RenrenorFBApiMethod method, System.Action<string, string> callback, WWWForm wwwform = null)
    {
        // GET is both the starting value and the result for any enum value the switch does not
        // list, so such methods are sent as GET.
        HttpMethod httpMethod = HttpMethod.GET;
        switch (method)
        {
            case RenrenorFBApiMethod.GET:
                httpMethod = HttpMethod.GET;
                break;
            case RenrenorFBApiMethod.POST:
                httpMethod = HttpMethod.POST;
                break;
            case RenrenorFBApiMethod.DELETE:
                httpMethod = HttpMethod.DELETE;
                break;
        }

        // A null form selects the SDK overload without a form; otherwise the form is passed as the
        // last argument, after the callback.
        if(wwwform == null)
            FB.API(endpoint, httpMethod,(IGraphResult result) =>
           {
                OnApiRequestSent(callback, result);
           });
        else
            FB.API(endpoint, httpMethod, (IGraphResult result) =>
            {
                OnApiRequestSent(callback, result);
            },wwwform);
    }

    public void API(string endpoint, RenrenorFBApiMethod method, System.Action<Texture2D, string> callback, WWWForm wwwform = null)
    {
        HttpMethod httpMethod = HttpMethod.GET;
        switch (method)
        {
            case RenrenorFBApiMethod.GET:
                httpMethod = HttpMethod.GET;
                break;
            case RenrenorFBApiMethod.POST:
                httpMethod = HttpMethod.POST;
                break;
            case RenrenorFBApiMethod.DELETE:
                httpMethod = HttpMethod.DELETE;
                break;
        }

        // Same method mapping and form choice as the text overload; only the callback type
        // differs, which selects the texture DefaultCallback so the result's Texture is delivered.
        if (wwwform == null)
            FB.API(endpoint, httpMethod, (IGraphResult result) =>
            {
                OnApiRequestSent(callback, result);
            });
        else
            FB.API(endpoint, httpMethod, (IGraphResult result) =>
            {
                OnApiRequestSent(callback, result);
            }, wwwform);
    }

    /// <summary>
    /// Takes IResult, so the IGraphResult from the text API overload fits here; the overload below
    /// is chosen when the callback takes a Texture2D.
    /// </summary>
    private void OnApiRequestSent(System.Action<string, string> callback, IResult result)
    {
        DefaultCallback(callback, result);
    }

    private void OnApiRequestSent(System.Action<Texture2D, string> callback, IGraphResult result)
    {
        DefaultCallback(callback, result);
    }

    public void Feed(string toId = "",
                     string link = "",
                     string linkName = "",
                     string linkCaption = "",
                     string linkDescription = "",
                     string picture = "",
                     string mediaSource = "",
                     string actionName = "",
                     string ActionLink = "",
                     string reference = "",
                     Dictionary<string, string[]> properties = null,
                     System.Action<string, string> callback = null)
    {
        // An empty link or picture is passed on as null; otherwise it must be an absolute URI.
        // actionName, ActionLink, reference and properties are never used.
        System.Uri uri = string.IsNullOrEmpty(link) ? null : new System.Uri(link);
        System.Uri pic = string.IsNullOrEmpty(picture) ? null : new System.Uri(picture);
        // toId, link name, caption, description and media source are forwarded unchanged; the
        // share result reaches the callback through the string overload of DefaultCallback.
        FB.FeedShare(toId , uri, linkName, linkCaption, linkDescription, pic, mediaSource,
                     (IShareResult result) =>
        {
            OnFeedResult(callback, result);
        });
    }

    private void OnFeedResult(System.Action<string,string> callback, IShareResult result)
    {
        DefaultCallback(callback, result);
    }

    #endregion
}
