/*
 * Store sync call taking a web request callback and any number of extra arguments.
 */
using Solmevio.Web;

namespace Solmevio.Store
{
    public delegate void StoreSynchronizationDelegate(RenrenorWebRequestCallback callback, params object[] args);
}
