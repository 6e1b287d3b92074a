/// <summary>
/// Internal on/off switch: SetStatus sets the state, IsEnabled reports it.
/// </summary>
internal interface IRenrenorOnOff
{
    void SetStatus(bool bIsOn);

    bool IsEnabled();
}
