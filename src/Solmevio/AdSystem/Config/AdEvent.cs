using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solmevio.AdSystem.Config
{
    public class AdEvent
    {
        #region VARIABLES

        /// <summary>
        /// Used as a suffix with the event name to build a PlayerPrefs key for each event, for
        /// example "TemporaryReward AdsDisplayCount".
        /// </summary>
        public const string ADS_DISPLAY_COUNT_KEY = "AdsDisplayCount";

        /// <summary>
        /// These defaults mean effectively no cap, no cooldown between ads and no startup delay
        /// unless the configuration overrides them.
        /// </summary>
        public const int    DEFAULT_MAX_ADS_PER_DAY = 100;
        public const float  DEFAULT_AD_COOLDOWN = 0;
        public const float  DEFAULT_STARTUP_AD_COOLDOWN = 0;

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Ad event that gets loaded from Xml configuration file.
        /// </summary>
        /// <param name="sEventName">Event name, like "TemporaryReward".</param>
        /// <param name="sZoneName">Zone name that represents the arearance when we are visiting this zone. Like "Balloon".</param>
        public AdEvent(string sEventName, string sZoneName)
        {
            EventName           = sEventName;
            ZoneName            = sZoneName;
            PlayerTags          = new string[0];
            Segments            = new string[0];
            MaxAdsPerDay        = DEFAULT_MAX_ADS_PER_DAY;
            AdCooldown          = DEFAULT_AD_COOLDOWN;
            StartupAdCooldown   = DEFAULT_STARTUP_AD_COOLDOWN;

            // This runs after EventName is assigned, because the storage key is built from it.
            AdsDisplayedTimes   = LoadAdsDisplayedTimes ();
        }

        #endregion

        #region PROPERTIES

        public string EventName { get; private set; }

        /// <summary>
        /// Ad event's reward.
        /// </summary>
        public RewardInfo Reward { get; set; }

        /// <summary>
        /// Checks if this event has a reward.
        /// </summary>
        public bool HasReward
        {
            get{ return (Reward != null); }
        }

        /// <summary>
        /// Zone name.
        /// </summary>
        public string ZoneName { get; private set; }

        /// <summary>
        /// Player tags of this event.
        /// </summary>
        public string[] PlayerTags { get; set; }

        /// <summary>
        /// Players that are tagged with this string will not appear this ad zone.
        /// </summary>
        public string[] Segments { get; set; }
        
        /// <summary>
        /// Maximum of ads the player can see per day.
        /// </summary>
        public int MaxAdsPerDay { get; set; }

        /// <summary>
        /// Cooldown between ads.
        /// </summary>
        public double AdCooldown { get; set; }
        
        /// <summary>
        /// Cooldown between ads, just for startup.
        /// </summary>
        public double StartupAdCooldown { get; set; }
        
        /// <summary>
        /// Stores the amount of times each ad was displayed,
        /// in order to enforce the MaxAsPerDay policy.
        /// </summary>
        public LinkedList<DateTime> AdsDisplayedTimes { get; set; }

        #endregion

        #region SAVE/LOAD

        /// <summary>
        /// Loads the ads displayed each day from local storage.
        /// </summary>
        private LinkedList<DateTime> LoadAdsDisplayedTimes()
        {
            LinkedList<DateTime> lAdsDisplayedTimes = new LinkedList<DateTime>();
            // Player Prefs no longer have prettyprint support, it killed floats, so we save the ticks as strings. //
            string sKey             = EventName + " " + ADS_DISPLAY_COUNT_KEY;
            string[] lTimeStrings   = PlayerPrefsX.GetStringArray(sKey);
            // Entries that fail to parse as ticks are skipped silently instead of failing the
            // whole load.
            if (lTimeStrings != null)
            {
                for(int i = 0; i < lTimeStrings.Length; i++)
                {
                    long lAdTick;
                    if ( long.TryParse(lTimeStrings[i], out lAdTick) )
                        lAdsDisplayedTimes.AddLast ( new DateTime(lAdTick) );
                }
            }

            return lAdsDisplayedTimes;
        }

        /// <summary>
        /// Saves the displayed times into local storage.
        /// </summary>
        private void SaveAdsDisplayedTimes (DateTime[] lAdsDisplayedTimes)
        {
            if (lAdsDisplayedTimes != null)
            {
                string[] lTicks = new string[lAdsDisplayedTimes.Length];
                for (int i = 0; i < lAdsDisplayedTimes.Length; i++)
                {
                    lTicks [i] = lAdsDisplayedTimes[i].Ticks.ToString ();
                }
                string sKey = EventName + " " + ADS_DISPLAY_COUNT_KEY;
                PlayerPrefsX.SetStringArray(sKey, lTicks);
            }
        }

        /// <summary>
        /// This should be called every time an Ad was displayed, in order to enforce the ad policy.
        /// </summary>
        public void UpdateAdsDisplayedTime()
        {
            // Control that we don't display more than the MaxAdsPerDay
            while (AdsDisplayedTimes.Count > MaxAdsPerDay)
            {
                AdsDisplayedTimes.RemoveLast();
            }

            // Server time is used instead of device time, so changing the device clock does not
            // affect the limits.
            AdsDisplayedTimes.AddFirst( RenrenorTimerUtility.GetServerTimeDate() );

            // Save //
            SaveAdsDisplayedTimes ( AdsDisplayedTimes.ToArray() );
        }

        #endregion

        #region CHECKS

        /// <summary>
        /// Checks if the Max ads per day policy has been reached.
        /// </summary>
        public bool ExceededAdRequestLimit()
        {
            // Control Max Ads per Day //
            if ( AdsDisplayedTimes.Count >= MaxAdsPerDay )
            {
                if (AdsDisplayedTimes.Last != null)
                {
                    // Get the last time an Ad was displayed //
                    DateTime pLastTime = AdsDisplayedTimes.Last.Value;
                    // If not enough time has passed, return true //
                    return TimeSpan.FromTicks(RenrenorTimerUtility.GetServerTimeDate ().Ticks - pLastTime.Ticks).TotalDays < 1;
                }
            }
            else
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Checks if the cooldown between ads is reached.
        /// </summary>
        public bool IsInAdCooldown ()
        {
            if ( AdsDisplayedTimes.Count > 0 )
            {
                if (AdsDisplayedTimes.First != null)
                {
                    // Get the last time an Ad was displayed //
                    DateTime pLastTime = AdsDisplayedTimes.First.Value;
                    // If not enough time has passed, return true //
                    return TimeSpan.FromTicks(RenrenorTimerUtility.GetServerTimeDate ().Ticks - pLastTime.Ticks).TotalMinutes < AdCooldown;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if the startup cooldown time has passed.
        /// </summary>
        public bool IsInStartupAdCooldown()
        {
            // This is real time since the app started, so a startup cooldown of 2 blocks ads for
            // the first 120 seconds of each launch.
            float lUnityRunningTime = Time.realtimeSinceStartup;
            double lMinutesPassed = TimeSpan.FromSeconds (lUnityRunningTime).TotalMinutes;
            return (lMinutesPassed < StartupAdCooldown);
        }
        #endregion
    }
}
