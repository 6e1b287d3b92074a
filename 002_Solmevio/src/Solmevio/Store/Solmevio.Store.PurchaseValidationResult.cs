namespace Solmevio.Store
{
    /// <summary>
    /// Outcomes of purchase validation; only RequestSuccessful means the purchase passed.
    /// </summary>
    public enum PurchaseValidationResult
    {
        RequestSuccessful,
        RequestTampered,
        ResponseInvalid,
        RequestTimeout,
        RequestConnectionError
    }
}
