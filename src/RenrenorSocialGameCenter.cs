using System;
using Solmevio.Patterns;
using Solmevio.Trigger;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// The game center of the device: Game Center on iOS, Google Play Games on Android, none
/// elsewhere. A successful sign-in is announced as OKTLIB_ON_GAME_CENTER_AUTHENTICATED.
/// </summary>
public class RenrenorSocialGameCenter : SingletonComponent<RenrenorSocialGameCenter>
{
    public const string EVENT_AUTHENTICATED = "OKTLIB_ON_GAME_CENTER_AUTHENTICATED";

    /// <summary>
    /// The platform's game center, or null when the device has none.
    /// </summary>
    public IRenrenorSocialGameCenter Implementation { get; private set; }

    public override void Awake()
    {
        base.Awake();

        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                Implementation = new RenrenorAppleGameCenter();
                break;
            case RuntimePlatform.Android:
                Implementation = new RenrenorGooglePlayGames();
                break;
        }
    }

    public bool IsAuthenticated()
    {
        return Implementation != null && Implementation.IsAuthenticated();
    }

    /// <summary>
    /// The callback gets null on success, else the error.
    /// </summary>
    public void LogIn(Action<string> pOnResponse)
    {
        if (Implementation == null)
        {
            if (pOnResponse != null)
            {
                pOnResponse("No game center on this device");
            }
            return;
        }

        Implementation.LogIn(sError =>
        {
            if (string.IsNullOrEmpty(sError))
            {
                RenrenorTriggerManager.TriggerEvent(EVENT_AUTHENTICATED);
            }
            if (pOnResponse != null)
            {
                pOnResponse(sError);
            }
        });
    }

    public void PushAchievement(string sAchievementIdentifier, float fPercent)
    {
        if (IsAuthenticated())
        {
            Implementation.PushAchievement(sAchievementIdentifier, fPercent);
        }
    }

    public void ShowAchievements()
    {
        if (IsAuthenticated())
        {
            Implementation.ShowAchievements();
        }
    }

    /// <summary>
    /// Null until the achievements have been read after signing in.
    /// </summary>
    public IAchievement GetAchievementById(string sId)
    {
        if (Implementation == null || !Implementation.IsAchievementDataLoaded())
        {
            return null;
        }
        return Implementation.GetAchievementById(sId);
    }
}
