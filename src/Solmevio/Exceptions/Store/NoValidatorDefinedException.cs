using System;

namespace Solmevio.Exceptions.Store
{
    /// <summary>
    /// Thrown when purchases are to be validated but the store config has no validator.
    /// </summary>
    public class NoValidatorDefinedException : Exception
    {
        public NoValidatorDefinedException(string sMessage) : base(sMessage)
        {
        }
    }
}
