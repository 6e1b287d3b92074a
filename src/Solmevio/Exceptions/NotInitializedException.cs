using System;

namespace Solmevio.Exceptions
{
    /// <summary>
    /// Thrown when something is used before what it needs has been set up.
    /// </summary>
    public class NotInitializedException : Exception
    {
        public NotInitializedException(string sMessage) : base(sMessage)
        {
        }
    }
}
