using UnityEngine;

namespace Solmevio.Web
{
    /// <summary>
    /// A download shown on a game object. The decoded value is applied by the subclass, which
    /// also runs the callback; a failed download shows the default value instead.
    /// </summary>
    public abstract class GameObjectToDownloadBase : ObjectToDownloadBase
    {
        public GameObject m_Target;
        protected object m_pDefaultValue;

        protected GameObjectToDownloadBase(GameObject target, string sUrl, UtilityWWW.Callback callback, object defaultValue) :
            base(callback, sUrl)
        {
            m_Target = target;
            m_pDefaultValue = defaultValue;
        }

        public override bool IsLoadable()
        {
            return base.IsLoadable() && m_Target != null;
        }

        public override void OnLoadDone(object obj)
        {
            m_pValue = obj;
            m_eLoadState = UtilityWWW.LOAD_STATE.DECODED;
        }

        public override void OnLoadError(string sError)
        {
            if (IsValidValue(m_pDefaultValue))
            {
                ApplyContentValue(m_pDefaultValue);
            }
            base.OnLoadError(sError);
        }

        internal override void OnLoadCached(object obj)
        {
            m_pValue = obj;
            m_eLoadState = UtilityWWW.LOAD_STATE.DECODED_AND_COPIED;
            ApplyContentValue(obj);
            ExecuteCallback();
        }
    }
}
