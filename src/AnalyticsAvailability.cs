/// <summary>
/// Three analytics availability states, with OnlySessions between Disabled and Available.
/// </summary>
public enum AnalyticsAvailability
{
    Disabled,
    Available,
    OnlySessions
}
