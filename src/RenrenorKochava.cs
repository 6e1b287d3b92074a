using Solmevio.SDK;

/// <summary>
/// Kochava attribution SDK wrapper; the scene's object is switched off when the SDK is not used.
/// </summary>
public class RenrenorKochava : BaseSDKBehaviour
{
    public override AvailableSDKs GetSdkType()
    {
        return AvailableSDKs.Kochava;
    }

    private void Start()
    {
        Initialize();
    }
}
