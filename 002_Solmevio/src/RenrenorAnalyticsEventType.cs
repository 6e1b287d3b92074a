/// <summary>
/// Event categories passed to analytics backends; None means no category.
/// </summary>
public enum RenrenorAnalyticsEventType
{
    None,
    Design,
    Business,
    Progression,
    Resource,
    Error,
    Other
}
