/*
 * Integration identifiers with fixed numbers 0 to 12, and a contract each integration meets. The
 * contract reports its type, initializes, checks availability, disables, validates, dumps keys,
 * and reacts to pause and quit.
 */
using UnityEngine;


public enum AvailableSDKs
{
    None = 0,
    Adjust = 1,
    Mixpanel = 2,
    Kiwi = 3,
    Kochava = 4,
    Crashlytics = 5,
    Hockeyapp = 6,
    Facebook = 7,
    Fuseboxx = 8,
    GoogleIAB = 9,
    AppleStore = 10,
    Movile = 11,
    MovCarrier = 12,
}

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
