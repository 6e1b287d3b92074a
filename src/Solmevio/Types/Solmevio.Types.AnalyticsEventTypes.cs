/*
 * Event kinds EVENT 0 and EVENT_PARAM 1; an unset value means EVENT.
 */
namespace Solmevio.Types
{
    public enum AnalyticsEventTypes
    {
        EVENT,
        EVENT_PARAM
    }
}
