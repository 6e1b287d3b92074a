/// <summary>
/// Apple's Game Center, the engine's social platform on iOS.
/// </summary>
public class RenrenorAppleGameCenter : RenrenorSocialPlatform
{
}
