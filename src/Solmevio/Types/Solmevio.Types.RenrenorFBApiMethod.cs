/*
 * HTTP verbs for API calls; GET is 0 and the default.
 */
namespace Solmevio.Types
{
    public enum RenrenorFBApiMethod
    {
        GET,
        POST,
        DELETE
    }
}
