/*
 * Web request dispatcher: it is set up with Init and a config, manages a server list, sends
 * requests with any number of callbacks, stops them all or by sAct, and registers named callbacks.
 */
using Solmevio.Managers;

namespace Solmevio.Web
{
    public interface IRenrenorAsynchronousWebServer
    {
        void StopAllRequests();

        void StopRequest(string sAct);

        RenrenorWebRequest CallWebServer(RenrenorWebRequestData pData, params RenrenorWebRequestCallback[] pCallbacks);

        void ClearServers();

        void AddServer(RenrenorServerConfig pServer);

        void Init(RenrenorWebServerConfig pConfig);

        bool TestServer(RenrenorWebRequestCallback pCallback = null);

        void SetCallbacks(string sCallbackName, RenrenorWebRequestCallback pCallback);

        bool IsReady();
    }
}
