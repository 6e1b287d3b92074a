// Stand-in for the AdColony SDK (outside ad service, not available here): videos in the configured zones show nothing and report at once that they finished.
using System;
using System.Collections.Generic;

public static class AdColony
{
    public static Action<bool> OnVideoFinished;
    public static Action<bool, string, int> OnV4VCResult;

    private static readonly HashSet<string> m_hZones = new HashSet<string>();

    public static void Configure(string app_version, string app_id, params string[] zone_ids)
    {
        m_hZones.Clear();
        foreach (string sZone in zone_ids)
            m_hZones.Add(sZone);
    }

    /// <summary>
    /// A configured zone always has a video: showing nothing needs no download.
    /// </summary>
    public static bool IsVideoAvailable(string zone_id)
    {
        return m_hZones.Contains(zone_id);
    }

    public static bool IsV4VCAvailable(string zone_id)
    {
        return m_hZones.Contains(zone_id);
    }

    public static bool ShowVideoAd(string zone_id)
    {
        if (!IsVideoAvailable(zone_id))
            return false;
        if (OnVideoFinished != null)
            OnVideoFinished(true);
        return true;
    }

    /// <summary>
    /// The rewarded video is watched to the end; the reward name and amount are set on the
    /// network's dashboard, which this stand-in does not have, so they come back empty.
    /// </summary>
    public static bool ShowV4VC(bool popup_result, string zone_id)
    {
        if (!IsV4VCAvailable(zone_id))
            return false;
        if (OnV4VCResult != null)
            OnV4VCResult(true, string.Empty, 0);
        return true;
    }
}
