/// <summary>
/// Event categories passed to analytics backends; None means no category.
/// </summary>
public enum RenrenorAnalyticsEventType
{
    None,
    Design,
    /// <summary>A plain named event, sent as a design event.</summary>
    Standard = Design,
    Business,
    Progression,
    Resource,
    Error,
    Other
}
