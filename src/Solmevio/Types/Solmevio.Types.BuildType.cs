/*
 * Build flavors; DEV is 0, so an unset value means DEV.
 */
namespace Solmevio.Types
{
    public enum BuildType
    {
        DEV,
        RELEASE,
        DEBUG,
        NIGHTLY
    }
}
