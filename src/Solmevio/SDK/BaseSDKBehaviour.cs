using UnityEngine;

namespace Solmevio.SDK
{
    /// <summary>
    /// Base of the components that wrap a service SDK. Initialize checks the SDK's setup with
    /// Validate and then runs OnInitialize, once.
    /// </summary>
    public abstract class BaseSDKBehaviour : MonoBehaviour
    {
        private bool m_bInitialized;

        public virtual global::AvailableSDKs GetSdkType()
        {
            return global::AvailableSDKs.None;
        }

        public virtual bool Validate()
        {
            return true;
        }

        public virtual string DumpKeys()
        {
            return GetSdkType() + "Keys: none";
        }

        public virtual void OnInitialize()
        {
        }

        public void Initialize()
        {
            if (m_bInitialized)
            {
                return;
            }

            if (!Validate())
            {
                Debug.LogError("[" + GetSdkType() + "] Invalid setup, not initialized. " + DumpKeys());
                return;
            }

            m_bInitialized = true;
            OnInitialize();
        }
    }
}
