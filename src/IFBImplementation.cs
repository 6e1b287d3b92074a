/*
 * Contract for a social platform backend: Init sets it up with an optional hide callback and auth
 * string, login takes read or publish permission lists, and app requests, feed posts and API calls
 * hand back results through optional callbacks. Most parameters have defaults, so callers can pass
 * only what they need and use named arguments for the rest.
 */
using Solmevio.Types;
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IFBImplementation
{
    bool IsLoggedIn
    {
        get;
    }

    bool IsInitialized
    {
        get;
    }

    void ActivateApp();

    string UserId
    {
        get;
    }

    /// <summary>
    /// initDelegate is required; onHideUnityDelegate may be left out, and authResponse defaults to
    /// an empty string rather than null.
    /// </summary>
    void Init(Action initDelegate, Action<bool> onHideUnityDelegate = null, string authResponse = "");

    void Logout();

    void LoginWithReadPermissions(List<string> permissions, Action<string, string> loginDelegate = null);

    void LoginWithPublishPermissions(List<string> permissions, Action<string, string> loginDelegate = null);

    /// <summary>
    /// Overload choice: AppRequest(msg) binds here, while AppRequest(msg, "a", "b") skips this one,
    /// because a string is not a string[], and picks the next overload.
    /// </summary>
    void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", Action<IEnumerable<string>, string, string> callback = null);

    void AppRequest(string message, string actionType, string objectId, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", Action<IEnumerable<string>, string, string> callback = null);

    void AppRequest(string message, string actionType, string objectId, string[] to, string data = "", string title = "", Action<IEnumerable<string>, string, string> callback = null);

    /// <summary>
    /// If an implicitly typed lambda's body compiles for both callback types, the call to the two
    /// API overloads is ambiguous; declare the lambda's parameter types.
    /// </summary>
    void API(string endpoint, RenrenorFBApiMethod method, Action<string, string> callback, WWWForm wwwform = null);

    void API(string endpoint, RenrenorFBApiMethod method, Action<Texture2D, string> callback, WWWForm wwwform = null);

    void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string ActionLink = "", string reference = "", Dictionary<string, string[]> properties = null, Action<string, string> callback = null);
}
