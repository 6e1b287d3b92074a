/*
 * Callback given a request's data and its response.
 */
namespace Solmevio.Web
{
    public delegate void RenrenorWebRequestCallback(RenrenorWebRequestData pRequest, RenrenorWebRequestResponse pResponse);
}
