// Stand-in for the Fyber SDK (FyberPlugin; outside ad service, not available here): once started, every request finds an ad that shows nothing and finishes; answers come on a later frame, as from the native SDK.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FyberPlugin
{
    public enum AdFormat
    {
        REWARDED_VIDEO,
        INTERSTITIAL
    }

    public class Settings
    {
        internal Settings() { }
    }

    public class Fyber
    {
        internal static bool m_bStarted;

        private Fyber() { }

        /// <summary>
        /// The app id is ignored, as are the user id and security token below: nothing reaches the
        /// ad service.
        /// </summary>
        public static Fyber With(string appId)
        {
            return new Fyber();
        }

        public Fyber WithUserId(string userId)
        {
            return this;
        }

        public Fyber WithSecurityToken(string securityToken)
        {
            return this;
        }

        public Settings Start()
        {
            m_bStarted = true;
            return new Settings();
        }
    }

    public static class FyberLogger
    {
        public static void EnableLogging(bool shouldLog)
        {
        }
    }

    public static class FyberCallback
    {
        public static event Action<string> NativeError;
        public static event Action<Ad> AdAvailable;
        public static event Action<AdFormat> AdNotAvailable;
        public static event Action<RequestError> RequestFail;
        public static event Action<AdResult> AdFinished;

        internal static void RaiseAdAvailable(Ad pAd)
        {
            if (AdAvailable != null)
                AdAvailable(pAd);
        }

        internal static void RaiseRequestFail(RequestError pError)
        {
            if (RequestFail != null)
                RequestFail(pError);
        }

        internal static void RaiseAdFinished(AdResult pResult)
        {
            if (AdFinished != null)
                AdFinished(pResult);
        }
    }

    public class RequestError
    {
        private readonly string m_sDescription;

        internal RequestError(string sDescription)
        {
            m_sDescription = sDescription;
        }

        public override string ToString()
        {
            return m_sDescription;
        }
    }

    public class AdResult
    {
        public string Message { get; private set; }

        internal AdResult(string sMessage)
        {
            Message = sMessage;
        }
    }

    public class Ad
    {
        public AdFormat AdFormat { get; private set; }

        internal Ad(AdFormat eFormat)
        {
            AdFormat = eFormat;
        }

        /// <summary>
        /// Shows nothing and reports, on a later frame, that the ad was watched to the end.
        /// </summary>
        public void Start()
        {
            FyberCallbacksHolder.Post(() => FyberCallback.RaiseAdFinished(new AdResult("CLOSE_FINISHED")));
        }
    }

    public class RewardedVideoRequester
    {
        private RewardedVideoRequester() { }

        public static RewardedVideoRequester Create()
        {
            return new RewardedVideoRequester();
        }

        public RewardedVideoRequester NotifyUserOnCompletion(bool notifyUserOnCompletion)
        {
            return this;
        }

        public void Request()
        {
            FyberCallbacksHolder.Request(AdFormat.REWARDED_VIDEO);
        }
    }

    public class InterstitialRequester
    {
        private InterstitialRequester() { }

        public static InterstitialRequester Create()
        {
            return new InterstitialRequester();
        }

        public void Request()
        {
            FyberCallbacksHolder.Request(AdFormat.INTERSTITIAL);
        }
    }

    /// <summary>
    /// The object that carries the SDK's answers into the game's frames.
    /// </summary>
    internal class FyberCallbacksHolder : MonoBehaviour
    {
        private static FyberCallbacksHolder m_pInstance;
        private readonly Queue<Action> m_qPending = new Queue<Action>();

        internal static void Request(AdFormat eFormat)
        {
            // Once started, every request finds an ad here; unlike the real SDK, AdNotAvailable
            // and NativeError are never raised.
            if (Fyber.m_bStarted)
                Post(() => FyberCallback.RaiseAdAvailable(new Ad(eFormat)));
            else
                Post(() => FyberCallback.RaiseRequestFail(new RequestError("Fyber was not started")));
        }

        internal static void Post(Action dAction)
        {
            if (m_pInstance == null)
            {
                GameObject pObject = new GameObject("FyberCallbacksHolder");
                DontDestroyOnLoad(pObject);
                m_pInstance = pObject.AddComponent<FyberCallbacksHolder>();
            }
            m_pInstance.m_qPending.Enqueue(dAction);
        }

        private void Update()
        {
            int iCount = m_qPending.Count;
            for (int i = 0; i < iCount; i++)
                m_qPending.Dequeue()();
        }
    }
}
