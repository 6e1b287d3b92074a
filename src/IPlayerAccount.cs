/// <summary>
/// The local player's account as the web service sends it.
/// </summary>
public interface IPlayerAccount
{
    string GetId();

    string ToJson();
}
