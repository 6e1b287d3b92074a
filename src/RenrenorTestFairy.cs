/*
 * SDK behaviour that, on initialization, records itself as the static instance and stores a fixed
 * app token. Start begins the base Initialize flow. DumpKeys reports the SDK type together with
 * that token.
 */
using UnityEngine;
using Solmevio.SDK;

public class RenrenorTestFairy : BaseSDKBehaviour
{
    private static RenrenorTestFairy m_pInstance;

    private string m_AppToken;

    #region BaseSDKBehaviour

    public override AvailableSDKs GetSdkType()
    {
        return AvailableSDKs.None;
    }

    public override bool Validate()
    {
        return true;
    }

    public override string DumpKeys()
    {
        Validate();
        // The Validate result is not used. The returned text is the SDK type followed by the token
        // in brackets.
        return GetSdkType() + "Keys: m_AppToken[" + m_AppToken + "]";
    }

    public override void OnInitialize()
    {
        // The static reference is what SetCorrelationId checks before doing anything.
        m_pInstance = this;

        m_AppToken = "YOUR_TESTFAIRY_APP_TOKEN";
    }

    #endregion

    private void Start()
    {
        Initialize();
    }

    public static void SetCorrelationId(string sID)
    {
        if (m_pInstance != null)
        {
        }
    }

}
