/// <summary>
/// Fetches config content as a string, looked up by the name sName.
/// </summary>
public interface IConfigFileFetcher
{
    string GetFile(string sName);
}
