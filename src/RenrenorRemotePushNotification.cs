using UnityEngine;

/// <summary>
/// Registers the device's push token with the game's push server through PNManager, which it
/// adds to the scene when there is none.
/// </summary>
public class RenrenorRemotePushNotification : MonoBehaviour
{
    public void RegisterToken(int iGameId, string sPlayerId, string sLanguage, string sPNAddress, PNManager.OnFinishCallback pOnFinish)
    {
        if (FindObjectOfType<PNManager>() == null)
        {
            new GameObject("PNManager").AddComponent<PNManager>();
        }

        PNManager.RegisterForRemoteNotifications(iGameId, sPlayerId, sLanguage, sPNAddress, Defs.ANDROID_GCM, pOnFinish);
    }
}
