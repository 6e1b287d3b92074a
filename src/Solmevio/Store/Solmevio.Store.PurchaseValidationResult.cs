namespace Solmevio.Store
{
    /// <summary>
    /// Outcomes of purchase validation; only RequestSuccessful means the purchase passed. The
    /// names after the first five are the same outcomes under the names validators and shops use,
    /// apart from ITEM_NOT_OWNED and NO_ENTRIES, which are outcomes of their own.
    /// </summary>
    public enum PurchaseValidationResult
    {
        RequestSuccessful,
        RequestTampered,
        ResponseInvalid,
        RequestTimeout,
        RequestConnectionError,
        ITEM_NOT_OWNED,
        NO_ENTRIES,
        SUCCESS = RequestSuccessful,
        SUCCES = RequestSuccessful,
        Pass = RequestSuccessful,
        INVALID_VALIDATION = RequestTampered,
        FAILED_TRANSACTION = RequestTampered,
        Fail = ResponseInvalid,
        INVALID = ResponseInvalid,
        ERROR_IN_SERVER_RESPONSE = ResponseInvalid,
        Timeout = RequestTimeout
    }
}
