using Solmevio.SDK;

/// <summary>
/// Global copy of Solmevio.SDK.IRenrenorSDK; the two types are not interchangeable.
/// </summary>
public interface IRenrenorSDK
{
    AvailableSDKs GetSdkType();

    void Initialize();

    bool IsAvailable();

    void Disable();

    bool Validate();

    string DumpKeys();

    void OnPause(bool bPause);

    void OnQuit();
}
