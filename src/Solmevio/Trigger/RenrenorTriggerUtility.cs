namespace Solmevio.Trigger
{
    /// <summary>
    /// Helpers for building trigger parameters.
    /// </summary>
    public static class RenrenorTriggerUtility
    {
        /// <summary>
        /// Packs the values as the parameter list of one TriggerEvent call.
        /// </summary>
        public static object[] MakeParam(params object[] vParams)
        {
            return vParams;
        }
    }
}
