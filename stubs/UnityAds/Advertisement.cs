// Stand-in for Unity Ads' Advertisement and ShowOptions (outside ad service, not available here): an ad shows nothing and ends at once as finished.
using System;

namespace UnityEngine.Advertisements
{
    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported
        {
            get { return true; }
        }

        public static bool isInitialized { get; private set; }

        /// <summary>
        /// An ad here ends as soon as it is shown, so none is ever on screen.
        /// </summary>
        public static bool isShowing
        {
            get { return false; }
        }

        public static void Initialize(string gameId)
        {
            isInitialized = true;
        }

        /// <summary>
        /// Every placement has an ad ready once the SDK is initialized: showing nothing needs no
        /// download.
        /// </summary>
        public static bool IsReady(string placementId)
        {
            return isInitialized;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult eResult = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(eResult);
        }
    }
}
