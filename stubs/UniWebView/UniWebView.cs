// Stand-in for UniWebView (outside library, not available here): there is no web view on this machine, so a page never loads and nothing is shown.
using System;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
    None,
    Top
}

public class UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }
}

public struct UniWebViewMessage
{
    public string path;
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public event LoadCompleteDelegate OnLoadComplete;
    public event ReceivedMessageDelegate OnReceivedMessage;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public bool toolBarShow;
    public bool backButtonEnable;
    public bool zoomEnable;
    public UniWebViewEdgeInsets insets;
    public string url;

    /// <summary>
    /// The address of the page on show; none is ever loaded here.
    /// </summary>
    public string currentUrl
    {
        get { return null; }
    }

    public void SetSpinnerLabelText(string text)
    {
    }

    public void Load()
    {
        if (OnLoadComplete != null)
            OnLoadComplete(this, false, "No web view is available to load " + url);
    }

    public void Show(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        if (finishAction != null)
            finishAction();
    }

    public void Hide(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        if (finishAction != null)
            finishAction();
    }
}
