/*
 * Gives the finished request's body as a string through GetWWWValue, so OnLoadDone and the cache
 * hold text for this type.
 */
using UnityEngine;

namespace Solmevio.Web
{
    /// <summary>
    /// Downloads a url as text.
    /// </summary>
    public class TextToDownload : ObjectToDownloadBase
    {
        public TextToDownload(UtilityWWW.Callback pCallback, string sUrl) :
            base(pCallback, sUrl)
        {
        }

        public override object GetWWWValue(WWW wwwObject)
        {
            return wwwObject.text;
        }
    }
}
