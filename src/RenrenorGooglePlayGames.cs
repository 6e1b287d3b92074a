/// <summary>
/// Google Play Games, the social platform on Android.
/// </summary>
public class RenrenorGooglePlayGames : RenrenorSocialPlatform
{
}
