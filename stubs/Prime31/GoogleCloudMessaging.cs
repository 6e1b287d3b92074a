// Stand-in for Prime31's Google Cloud Messaging plugin (outside push service, not available here): registering hands out a token made on this machine; no notification ever arrives.
using System;

namespace Prime31
{
    public static class GoogleCloudMessagingManager
    {
        public static event Action<string> registrationSucceededEvent;
        public static event Action<string> registrationFailedEvent;

        internal static void OnRegistered(string sRegistrationId)
        {
            if (registrationSucceededEvent != null)
                registrationSucceededEvent(sRegistrationId);
        }
    }

    public static class GoogleCloudMessaging
    {
        private static string m_sRegistrationId;

        /// <summary>
        /// No notification was received while the game was closed, so there is nothing to hand on.
        /// </summary>
        public static void checkForNotifications()
        {
        }

        /// <summary>
        /// One token per run of the program, the same for every sender id asked.
        /// </summary>
        public static void register(string gcmSenderId)
        {
            if (m_sRegistrationId == null)
                m_sRegistrationId = "local-" + Guid.NewGuid().ToString("N");
            GoogleCloudMessagingManager.OnRegistered(m_sRegistrationId);
        }
    }
}
