/*
 * SDK identifiers returned by GetSdkType; None is 0, so an unset value means no SDK.
 */
namespace Solmevio.SDK
{
    public enum AvailableSDKs
    {
        None,
        Mixpanel,
        Kiwi,
        Crashlytics,
        Hockeyapp,
        Facebook,
        GoogleIAB,
        AppleStore,
        Movile,
        MovCarrier,
        GameCenter,
        GooglePlayGames,
        Kochava
    }
}
