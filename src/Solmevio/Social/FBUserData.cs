using System.Collections;

namespace Solmevio.Social
{
    /// <summary>
    /// A Facebook user: id, name and picture url.
    /// </summary>
    public class FBUserData
    {
        public string fbId;
        public string name;
        public string url;

        /// <summary>
        /// Keys as the game's server and saves name them: fb_id, name and image_url.
        /// </summary>
        public Hashtable ToHashtable()
        {
            Hashtable pTable = new Hashtable();
            pTable["fb_id"] = fbId;
            pTable["name"] = name;
            pTable["image_url"] = url;
            return pTable;
        }

        internal static FBUserData FromHashtable(Hashtable pTable)
        {
            FBUserData pData = new FBUserData();
            if (pTable != null)
            {
                pData.fbId = GetText(pTable, "fb_id");
                pData.name = GetText(pTable, "name");
                pData.url = GetText(pTable, "image_url");
            }
            return pData;
        }

        /// <summary>
        /// A user as the Graph API answers it: id, name and picture.data.url.
        /// </summary>
        internal static FBUserData FromGraph(Hashtable pTable)
        {
            FBUserData pData = new FBUserData();
            if (pTable != null)
            {
                pData.fbId = GetText(pTable, "id");
                pData.name = GetText(pTable, "name");
                Hashtable pPicture = pTable["picture"] as Hashtable;
                Hashtable pPictureData = pPicture != null ? pPicture["data"] as Hashtable : null;
                pData.url = pPictureData != null ? GetText(pPictureData, "url") : null;
            }
            return pData;
        }

        private static string GetText(Hashtable pTable, string sKey)
        {
            object pValue = pTable[sKey];
            return pValue != null ? pValue.ToString() : null;
        }
    }
}
