/// <summary>
/// When a gesture resets; Default is 0, the value an unset field holds.
/// </summary>
public enum GestureResetMode
{
    Default,
    NextFrame,
    EndOfTouchSequence
}
