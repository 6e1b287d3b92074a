using System;
using System.Collections;
using Solmevio.JSON;
using Solmevio.Types;

namespace Solmevio.Social
{
    /// <summary>
    /// An app request received on Facebook: its id, sender, message, data and action type. It is
    /// saved as JSON.
    /// </summary>
    public class FBRequest
    {
        public string Id;
        public FBUserData From;
        public string Message;
        public string Data;
        public string ActionType;

        /// <summary>
        /// The action type tells a sent or asked object apart; a plain request carries its kind
        /// in its data.
        /// </summary>
        public RenrenorFBRequestType GetRequestType()
        {
            if (string.Equals(ActionType, "send", StringComparison.OrdinalIgnoreCase))
            {
                return RenrenorFBRequestType.SEND_OBJECT;
            }
            if (string.Equals(ActionType, "askfor", StringComparison.OrdinalIgnoreCase))
            {
                return RenrenorFBRequestType.ASK_FOR_OBJECT;
            }
            if (!string.IsNullOrEmpty(Data) && Enum.IsDefined(typeof(RenrenorFBRequestType), Data))
            {
                return (RenrenorFBRequestType)Enum.Parse(typeof(RenrenorFBRequestType), Data);
            }
            return RenrenorFBRequestType.Default;
        }

        public string ToJson()
        {
            Hashtable pTable = new Hashtable();
            pTable["id"] = Id;
            pTable["from"] = From != null ? From.ToHashtable() : null;
            pTable["message"] = Message;
            pTable["data"] = Data;
            pTable["action_type"] = ActionType;
            return MiniJSON.JsonEncode(pTable);
        }

        public void FromJson(string sJson)
        {
            JsonObjectHelper pJson = new JsonObjectHelper(sJson);
            Id = pJson.GetString("id", null);
            From = FBUserData.FromHashtable(pJson.GetHastable("from"));
            Message = pJson.GetString("message", null);
            Data = pJson.GetString("data", null);
            ActionType = pJson.GetString("action_type", null);
        }

        /// <summary>
        /// A request as the Graph API answers it.
        /// </summary>
        internal static FBRequest FromGraph(Hashtable pTable)
        {
            JsonObjectHelper pJson = new JsonObjectHelper(pTable);
            FBRequest pRequest = new FBRequest();
            pRequest.Id = pJson.GetString("id", null);
            pRequest.From = FBUserData.FromGraph(pJson.GetHastable("from"));
            pRequest.Message = pJson.GetString("message", null);
            pRequest.Data = pJson.GetString("data", null);
            pRequest.ActionType = pJson.GetString("action_type", null);
            return pRequest;
        }
    }
}
