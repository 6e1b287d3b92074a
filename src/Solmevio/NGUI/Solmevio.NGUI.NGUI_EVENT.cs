namespace Solmevio.NGUI
{
    /// <summary>
    /// UI panel and input events sent to listeners. The upper-case names are the same events
    /// under the names some listeners use.
    /// </summary>
    public enum NGUI_EVENT
    {
        OnPanelOnWake,
        OnPanelAfterWake,
        OnPanelOnClose,
        OnPanelOnSleep,
        OnClickButton,
        OnInputBack,
        OnTweenStarted,
        ON_WAKE = OnPanelOnWake,
        ON_POPUP_AFTER_WAKE = OnPanelAfterWake,
        UIPOPUP_AFTER_WAKE = OnPanelAfterWake,
        ON_BUTTON_CLICKED = OnClickButton
    }
}
