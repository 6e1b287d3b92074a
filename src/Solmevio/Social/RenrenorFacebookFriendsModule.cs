using System;
using System.Collections;
using System.Collections.Generic;
using Solmevio.JSON;
using Solmevio.Types;

namespace Solmevio.Social
{
    /// <summary>
    /// Module responsible for the player's Facebook friends.
    /// </summary>
    public class RenrenorFacebookFriendsModule
    {
        protected RenrenorFacebook m_pRenrenorFacebook;

        public RenrenorFacebookFriendsModule(RenrenorFacebook pRenrenorFacebook)
        {
            m_pRenrenorFacebook = pRenrenorFacebook;
        }

        /// <summary>
        /// Reads the friends who play the game, with their pictures when bWithPicture is set. The
        /// callback runs only when the list came back.
        /// </summary>
        public void GetFriends(Action<FBUserData[]> delOnFriends, bool bWithPicture)
        {
            string sQuery = "me/friends?fields=id,name" + (bWithPicture ? ",picture" : string.Empty);
            m_pRenrenorFacebook.API(sQuery, RenrenorFBApiMethod.GET, (string sResult, string sError) =>
            {
                if (!string.IsNullOrEmpty(sError) || delOnFriends == null)
                {
                    return;
                }

                ArrayList lData = new JsonObjectHelper(sResult).ToArray("data");
                List<FBUserData> lFriends = new List<FBUserData>();
                if (lData != null)
                {
                    for (int i = 0; i < lData.Count; i++)
                    {
                        lFriends.Add(FBUserData.FromGraph(lData[i] as Hashtable));
                    }
                }
                delOnFriends(lFriends.ToArray());
            }, null);
        }
    }
}
