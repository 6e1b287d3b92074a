/*
 * Player sign-in, leaderboard scores and achievements for a social game service. LogIn and LogOut
 * answer through a string callback, and achievement lookups return IAchievement from
 * UnityEngine.SocialPlatforms.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public interface IRenrenorSocialGameCenter
{
    string GetPlayerName();

    string GetPlayerIdentifier();

    void LogIn(Action<string> pOnResponse);

    void LogOut(Action<string> pOnResponse);

    bool IsAuthenticated();

    void PushScore(string sLeaderboardId, long iScore);

    /// <summary>
    /// fPercent is the achievement's completion, from 0 to 1.
    /// </summary>
    void PushAchievement(string sAchievementIdentifier, float fPercent);

    void ShowAchievements();

    bool IsAchievementDataLoaded();

    IAchievement GetAchievementById(string sId);
}
