/// <summary>
/// Gender option; None is -1, so an unset field is Male (0), not None.
/// </summary>
public enum VungleGender
{
    None = -1,
    Male,
    Female
}
