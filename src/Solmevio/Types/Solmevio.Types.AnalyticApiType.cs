/*
 * Analytics API kinds; MIXPANEL is 0, the unset value.
 */
namespace Solmevio.Types
{
    public enum AnalyticApiType
    {
        MIXPANEL,
        KIWI
    }
}
