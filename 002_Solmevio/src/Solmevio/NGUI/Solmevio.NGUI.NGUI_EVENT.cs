namespace Solmevio.NGUI
{
    /// <summary>
    /// UI panel and input events sent to listeners.
    /// </summary>
    public enum NGUI_EVENT
    {
        OnPanelOnWake,
        OnPanelAfterWake,
        OnPanelOnClose,
        OnPanelOnSleep,
        OnClickButton,
        OnInputBack,
        OnTweenStarted
    }
}
