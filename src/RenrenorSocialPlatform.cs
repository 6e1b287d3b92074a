using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Game center reached through the engine's Social API, which the platform's service backs.
/// The achievements are read once the player is signed in.
/// </summary>
public abstract class RenrenorSocialPlatform : IRenrenorSocialGameCenter
{
    private IAchievement[] m_vAchievements;

    public string GetPlayerName()
    {
        return Social.localUser.userName;
    }

    public string GetPlayerIdentifier()
    {
        return Social.localUser.id;
    }

    /// <summary>
    /// The callback gets null on success, else the error.
    /// </summary>
    public void LogIn(Action<string> pOnResponse)
    {
        Social.localUser.Authenticate(bSuccess =>
        {
            if (bSuccess)
            {
                Social.LoadAchievements(vAchievements => m_vAchievements = vAchievements);
            }
            if (pOnResponse != null)
            {
                pOnResponse(bSuccess ? null : "Authentication failed");
            }
        });
    }

    /// <summary>
    /// Signing out is done in the platform's own settings, so this only answers with that.
    /// </summary>
    public void LogOut(Action<string> pOnResponse)
    {
        if (pOnResponse != null)
        {
            pOnResponse("Sign out from the platform's settings");
        }
    }

    public bool IsAuthenticated()
    {
        return Social.localUser.authenticated;
    }

    public void PushScore(string sLeaderboardId, long iScore)
    {
        Social.ReportScore(iScore, sLeaderboardId, bSuccess => { });
    }

    public void PushAchievement(string sAchievementIdentifier, float fPercent)
    {
        Social.ReportProgress(sAchievementIdentifier, fPercent * 100f, bSuccess => { });
    }

    public void ShowAchievements()
    {
        Social.ShowAchievementsUI();
    }

    public bool IsAchievementDataLoaded()
    {
        return m_vAchievements != null;
    }

    public IAchievement GetAchievementById(string sId)
    {
        return m_vAchievements != null ? Array.Find(m_vAchievements, a => a.id == sId) : null;
    }
}
