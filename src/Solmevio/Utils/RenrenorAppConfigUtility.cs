/*
 * Provides a lazily created single instance that starts with an empty Hashtable cache, plus static
 * helpers that need no instance. The helpers map a build type to an XML config path and the
 * running Unity platform to a short name. Initialize must run before the instance exists;
 * ClearInstance drops it so the next Initialize starts with a fresh, empty cache.
 */
using System.Collections;
using UnityEngine;
using Solmevio.Types;


namespace Solmevio.Utils{
    public class RenrenorAppConfigUtility
    {
        public RenrenorAppConfigUtility(){
            this.m_pCache = new Hashtable();
        }

        #region STATIC
        public const string KEY_KIWI_APP_ID = "KiwiAppID";
        public const string KEY_APPLE_SHARED_SECRET = "AppleSharedSecret";
        public const string KEY_GOOGLE_IAB = "GoogleIABKey";
        public const string KEY_GOOGLE_PN = "GooglePNKey";
        /// <summary>
        /// These constants hold key names, not values; KEY_KIWI_TOKEN and KEY_MIXPANEL_TOKEN have
        /// the same text, "token".
        /// </summary>
        public const string KEY_FACEBOOK_API = "app_id";
        public const string KEY_KIWI_TOKEN = "token";
        public const string KEY_KIWI_HERMES_APPID = "hermes_app_id";
        public const string KEY_KIWI_CARRIER_ID = "carrier_id";
        public const string KEY_MIXPANEL_TOKEN = "token";
        public const string KEY_CRASHLYTICS = "api_key";
        public const string KEY_CRASHLYTICS_SECRET = "build_secret";
        public const string KEY_APPLE_IDENTIFIER = "apple_app_identifier";
        
        
        private static RenrenorAppConfigUtility m_pInstance = null;
        #endregion

        #region CONST
        private const string RESOURCES_PATH = "GameSettings/";
        private const string FILE_NAME = "AppConfig";
        #endregion

        #region MEMBERS
        private Hashtable m_pCache;
        #endregion


        #region INITIALIZATION
        public static void Initialize(){
            // A repeated call keeps the existing instance and whatever its cache holds.
            if(RenrenorAppConfigUtility.m_pInstance == null){
                RenrenorAppConfigUtility.m_pInstance = new RenrenorAppConfigUtility();
            }
        }


        public static void ClearInstance(){
            RenrenorAppConfigUtility.m_pInstance = null; 
        }
        #endregion





        #region UNITY
        /// <summary>
        /// DEBUG and RELEASE both resolve to SaveConfigs/AppConfig.xml, and NIGHTLY resolves to
        /// SaveConfigs/AppConfigNightly.xml; a BuildType value not listed here returns
        /// string.Empty.
        /// </summary>
        public static string GetConfigFile(BuildType eType){
            string sConfig = string.Empty;
            switch(eType){
            case BuildType.DEV: { sConfig = "SaveConfigs/AppConfigDev.xml"; break; }
            case BuildType.NIGHTLY: { sConfig = "SaveConfigs/AppConfigNightly.xml"; break; }
            case BuildType.DEBUG: { sConfig = "SaveConfigs/AppConfig.xml"; break; }
            case BuildType.RELEASE: { sConfig = "SaveConfigs/AppConfig.xml"; break; }
            }
            return sConfig;
        }

        public static string GetCurrentPlatform(){
            switch (Application.platform) {
            case RuntimePlatform.Android: { return "Android"; }
            case RuntimePlatform.IPhonePlayer: { return "iOS"; }
            case RuntimePlatform.WP8Player: { return "WP8"; }
            // Every other RuntimePlatform value, including the editor players, falls through to
            // "Standalone".
            default: return "Standalone";
            }
        }
        #endregion       
    }
}
