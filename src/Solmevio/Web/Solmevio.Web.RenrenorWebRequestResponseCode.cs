/*
 * Response codes: Undefined is 0, then powers of two from 2 to 128; the enum has no Flags
 * attribute.
 */
namespace Solmevio.Web
{
    public enum RenrenorWebRequestResponseCode
    {
        Undefined,
        Passed = 2,
        NotPassed = 4,
        Completed = 8,
        Retry = 16,
        Error = 32,
        Created = 64,
        FatalError = 128
    }
}
