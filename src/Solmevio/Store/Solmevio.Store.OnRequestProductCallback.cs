/*
 * Result of a product request: an error flag and a message.
 */
namespace Solmevio.Store
{
    public delegate void OnRequestProductCallback(bool bError, string sMessage);
}
