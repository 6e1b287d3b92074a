/*
 * SDK wrapper lifecycle: identify, initialize, check, disable and validate it, dump its keys, and
 * forward pause and quit.
 */
namespace Solmevio.SDK
{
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
}
