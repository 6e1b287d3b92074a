/*
 * Analytics backend tagged by AnalyticApiType; LogEvent's Hashtable parameters are optional and
 * default to null.
 */
using Solmevio.Analytics;
using Solmevio.Types;
using System.Collections;
using System.Runtime.CompilerServices;

public interface IRenrenorAnalytics
{
    AnalyticApiType GetAnalyticsType();

    void InitializeAnalytics();

    void LogEvent(AnalyticsEventTypes type, string eventName, Hashtable hashParams = null);
}
