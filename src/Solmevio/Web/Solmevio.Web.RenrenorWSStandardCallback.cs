/*
 * Names of the standard web service callbacks, OnRetry 0 to OnTestServer 4.
 */
namespace Solmevio.Web
{
    public enum RenrenorWSStandardCallback
    {
        OnRetry,
        OnShowLoadScreen,
        OnCloseLoadScreen,
        OnRequestFinish,
        OnTestServer
    }
}
