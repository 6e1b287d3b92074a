/// <summary>
/// Kinds of in-app purchase engagement; NONE is 0 and the default.
/// </summary>
public enum IAPEngagementType
{
    NONE,
    OVERLAY,
    END_CARD,
    AUTOMATIC
}
