/// <summary>
/// Analytics events sent on the trigger bus; AnalyticsManager listens to them and reports them.
/// </summary>
public enum PooksAnalyticsEvents
{
    OnAppOpen,
    OnAskedFriendsForLives,
    OnChapterCompleted,
    OnChapterFail,
    OnChapterStarted,
    OnCreditsOpened,
    OnCrystalStoreOpened,
    OnCrystalsUsed,
    OnEnergyConsumed,
    OnEnergyStoreOpened,
    OnFacebookLogin,
    OnFacebookLogout,
    OnGameModeSelected,
    OnInterstitialAdResult,
    OnInviteFriends,
    OnLanguageChange,
    OnMusicChange,
    OnNoMoreEnergy,
    OnOptionsOpened,
    OnPowerupUsed,
    OnPurchaseCancel,
    OnPurchaseComplete,
    OnPurchaseFail,
    OnPurchaseStart,
    OnResourceObtained,
    OnRewardAdResult,
    OnSFXChange,
    OnSendLivesToFriends
}
