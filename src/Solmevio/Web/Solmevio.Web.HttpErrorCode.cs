/*
 * HTTP server error statuses with their standard numbers 500, 502 and 503.
 */
namespace Solmevio.Web
{
    public enum HttpErrorCode
    {
        InternalError = 500,
        BadGateway = 502,
        ServiceUnavailable = 503
    }
}
