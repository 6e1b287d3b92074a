/*
 * Ad show outcome; Failed is 0, so an unset result reads as failed.
 */
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
