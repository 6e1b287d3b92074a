using UnityEngine;

namespace Solmevio.Web
{
    /// <summary>
    /// Downloads a url as raw bytes.
    /// </summary>
    public class BinaryToDownload : ObjectToDownloadBase
    {
        public BinaryToDownload(UtilityWWW.Callback pCallback, string sUrl) :
            base(pCallback, sUrl)
        {
        }

        public override object GetWWWValue(WWW wwwObject)
        {
            return wwwObject.bytes;
        }
    }
}
