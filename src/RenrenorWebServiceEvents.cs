/// <summary>
/// Names of the web service's events; listeners and the service meet on the name.
/// </summary>
public enum RenrenorWebServiceEvents
{
    OnServerDataDownloaded,
    OnServerStatusChange,
    OnSetOffline,
    OnSetOnline
}
