/// <summary>
/// Ad orientation; AutoRotate is 0 and the default.
/// </summary>
public enum VungleAdOrientation
{
    AutoRotate,
    MatchVideo
}
