// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK; outside analytics service, not available here): events are checked as the service would and kept in memory instead of being sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start,
        Complete,
        Fail
    }

    public enum GAResourceFlowType
    {
        Source,
        Sink
    }

    public enum GAErrorSeverity
    {
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }

    public static class GameAnalytics
    {
        public static readonly Setup.Settings SettingsGA = new Setup.Settings();

        /// <summary>
        /// The events accepted so far, one text line each (kind:fields joined by ':').
        /// </summary>
        public static readonly List<string> SentEvents = new List<string>();

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Send("business", currency, amount.ToString(), itemType, itemId, cartType);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Send("business", currency, amount.ToString(), itemType, itemId, cartType, receipt, signature);
        }

        public static void NewDesignEvent(string eventName)
        {
            Send("design", eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Send("design", eventName, eventValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Send("progression", progressionStatus.ToString(), progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Send("progression", progressionStatus.ToString(), progression01, score.ToString());
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
        {
            Send("progression", progressionStatus.ToString(), progression01, progression02, score.ToString());
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
        {
            Send("progression", progressionStatus.ToString(), progression01, progression02, progression03, score.ToString());
        }

        public static void NewErrorEvent(GAErrorSeverity severity, string message)
        {
            Send("error", severity.ToString(), message);
        }

        /// <summary>
        /// As on the service, a resource event is refused unless its currency and item type were
        /// declared in the settings first.
        /// </summary>
        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            if (!SettingsGA.ResourceCurrencies.Contains(currency) || !SettingsGA.ResourceItemTypes.Contains(itemType))
            {
                Debug.LogWarning("[GameAnalytics] Resource event refused: currency or item type not declared: " + currency + ", " + itemType);
                return;
            }
            Send("resource", flowType.ToString(), currency, amount.ToString(System.Globalization.CultureInfo.InvariantCulture), itemType, itemId);
        }

        private static void Send(string sKind, params string[] vFields)
        {
            SentEvents.Add(sKind + ":" + string.Join(":", vFields));
        }
    }
}

namespace GameAnalyticsSDK.Setup
{
    /// <summary>
    /// The SDK's settings: the resource currencies and item types that events may name.
    /// </summary>
    public class Settings
    {
        public List<string> ResourceCurrencies = new List<string>();
        public List<string> ResourceItemTypes = new List<string>();
    }
}
