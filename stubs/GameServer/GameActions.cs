// Stand-in for the game's web server (outside service, not rebuilt here): the actions the game sends (the Call*
// methods of GameWebService that the game calls) and what the server keeps: player saves, Facebook friends, gifts,
// migrations, orders and receipts, push registrations, in memory and in <data folder>/GameServer.json. Rankings come from the kept saves.
// Purchase validation answers not paid; only a test's own call (SetPaid) makes a purchase paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace GameServer
{
    public class GameActions
    {
        public class Reply
        {
            public bool bPassed;
            public object pResult;
        }

        // The current client version (the list is server.list.2.0.1; GetClientId ends with it); a newer one (--version)
        // tells the game to update.
        public static Version CurrentVersion = new Version(2, 0, 1);

        // The settings files GameDataDownloader.FILES asks for; a file missing from the settings folder is "SKIP",
        // so the game keeps its own copy.
        private static readonly string[] SETTINGS_FILES = {
            "AppConfig.xml", "GameDefs.xml", "SegmentValidators.xml", "Segment.xml", "PlayerDefs.xml", "IAPInfo.xml",
            "ShoppingInfo.xml", "QualitySettings.xml", "AdSystemConfig.xml", "DailyRewardsConfig.xml", "Achievements.json",
            "books.json", "Levels.json", "pt_br.txt", "en_us.txt", "spanish.txt", "russian.txt", "german.txt",
            "IgnoreAppsList.xml", "PowerupPvp.json", "TutorialSettings.xml", "TutorialTriggers.xml" };

        private readonly string m_sSettingsFolder;
        private readonly string m_sDataFile;
        private readonly Dictionary<string, object> m_dData;
        private readonly Dictionary<string, Func<Dictionary<string, string>, Reply>> m_dActions;

        public GameActions(string sSettingsFolder, string sDataFolder)
        {
            m_sSettingsFolder = sSettingsFolder;
            Directory.CreateDirectory(sDataFolder);
            m_sDataFile = Path.Combine(sDataFolder, "GameServer.json");
            m_dData = File.Exists(m_sDataFile) ? Json.Parse(File.ReadAllText(m_sDataFile)) as Dictionary<string, object> : null;
            if (m_dData == null)
            {
                m_dData = new Dictionary<string, object>();
            }

            m_dActions = new Dictionary<string, Func<Dictionary<string, string>, Reply>>();
            m_dActions["#test"] = Test;
            m_dActions["RequestSettingsChangedDates"] = RequestSettingsChangedDates;
            m_dActions["ProcessSavePlayerProgress"] = ProcessSavePlayerProgress;
            m_dActions["ProcessVerifyAccountSynchronization"] = ProcessVerifyAccountSynchronization;
            m_dActions["ProcessVerifyPlayerSyncFacebook"] = ProcessVerifyPlayerSyncFacebook;
            m_dActions["ProcessFacebookFriends"] = ProcessFacebookFriends;
            m_dActions["RequestWorldFriends"] = RequestWorldFriends;
            m_dActions["RequestMissionRank"] = RequestMissionRank;
            m_dActions["RequestPendingGifts"] = RequestPendingGifts;
            m_dActions["ProcessConsumeGift"] = ProcessConsumeGift;
            m_dActions["ProcessCheckForMigrationActions"] = ProcessCheckForMigrationActions;
            m_dActions["ProcessUpdateMigrationStatus"] = ProcessUpdateMigrationStatus;
            m_dActions["ProcessPreOrder"] = ProcessPreOrder;
            m_dActions["ProcessVirtualStorePreOrder"] = ProcessVirtualStorePreOrder;
            m_dActions["ProcessPCReceipt"] = ProcessReceipt;
            m_dActions["ProcessAppleReceipt"] = ProcessReceipt;
            m_dActions["ProcessGoogleReceipt"] = ProcessReceipt;
            m_dActions["ProcessWindowsStoreReceipt"] = ProcessReceipt;
        }

        public bool Has(string sAct)
        {
            return m_dActions.ContainsKey(sAct);
        }

        public Reply Call(string sAct, Dictionary<string, string> dParams)
        {
            lock (m_dData)
            {
                dParams["#act"] = sAct;
                return m_dActions[sAct](dParams);
            }
        }

        #region Server and settings
        private Reply Test(Dictionary<string, string> dParams)
        {
            // ci is "<game>.<n>.<platform>-<version>"; an older version is told to update (fu), not forced (um).
            string sCI = Get(dParams, "ci");
            Version pVersion;
            bool bOutdated = Version.TryParse(sCI.Substring(sCI.IndexOf('-') + 1), out pVersion) && pVersion < CurrentVersion;
            return Ok(new Dictionary<string, object> { { "fu", bOutdated ? "1" : "0" }, { "um", "0" } });
        }

        private Reply RequestSettingsChangedDates(Dictionary<string, string> dParams)
        {
            Dictionary<string, object> dDates = new Dictionary<string, object>();
            foreach (string sFile in SETTINGS_FILES)
            {
                string sPath = Path.Combine(m_sSettingsFolder, sFile);
                dDates[sFile] = File.Exists(sPath) ? File.GetLastWriteTimeUtc(sPath).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : "SKIP";
            }
            return Ok(dDates);
        }

        /// <summary>
        /// The file's bytes, or null when the name is not a file directly in the settings folder. The GameDefs served
        /// point the game's push registration (PNAddress) at PushAddress, this server's push route.
        /// </summary>
        public byte[] GetSettingsFile(string sName)
        {
            if (string.IsNullOrEmpty(sName) || sName != Path.GetFileName(sName) || sName == "..")
            {
                return null;
            }
            string sPath = Path.Combine(m_sSettingsFolder, sName);
            if (!File.Exists(sPath))
            {
                return null;
            }
            if (sName != "GameDefs.xml" || PushAddress == null)
            {
                return File.ReadAllBytes(sPath);
            }
            XDocument pDefs = XDocument.Load(sPath);
            XElement pAddress = pDefs.Root.Element("PNAddress");
            if (pAddress != null)
            {
                pAddress.Value = PushAddress;
            }
            return System.Text.Encoding.UTF8.GetBytes(pDefs.ToString());
        }
        #endregion

        #region Push registrations
        // The address of the push route (with its closing slash), served as GameDefs' PNAddress.
        public string PushAddress;

        /// <summary>
        /// A device's registration as PNManager sends it: PNAddress + game/platform/token/player/language. The player's
        /// latest one is kept; false when the path has not those five parts.
        /// </summary>
        public bool RegisterPush(string[] vParts)
        {
            if (vParts.Length != 5)
            {
                return false;
            }
            lock (m_dData)
            {
                Table("push")[vParts[3]] = new Dictionary<string, object> {
                    { "game_id", vParts[0] }, { "platform", vParts[1] }, { "token", vParts[2] }, { "language", vParts[4] },
                    { "time", DateTimeOffset.UtcNow.ToUnixTimeSeconds() } };
                Save();
            }
            return true;
        }
        #endregion

        #region Player saves
        private Reply ProcessSavePlayerProgress(Dictionary<string, string> dParams)
        {
            Dictionary<string, object> dSave = Json.Parse(Get(dParams, "player_json")) as Dictionary<string, object>;
            string sId = PlayerId(dSave);
            if (sId == string.Empty)
            {
                return Fail("INVALID_PLAYER");
            }
            Table("players")[sId] = dSave;
            Save();
            return Ok("OK");
        }

        /// <summary>
        /// The result is the save the game takes: the kept one, unless the one sent has as many games played or more (a
        /// tie is the same player's newer copy). A player the server doesn't know yet gets its number as id (the game sends ids as numbers), which the game keeps.
        /// </summary>
        private Reply ProcessVerifyAccountSynchronization(Dictionary<string, string> dParams)
        {
            Dictionary<string, object> dSave = Json.Parse(Get(dParams, "player_json")) as Dictionary<string, object>;
            string sId = PlayerId(dSave);
            if (sId == string.Empty)
            {
                return Fail("INVALID_PLAYER");
            }
            if (!Table("players").ContainsKey(sId))
            {
                sId = NextId().ToString(CultureInfo.InvariantCulture);
                Player(dSave)["id"] = sId;
            }
            Dictionary<string, object> dKept = Table("players").ContainsKey(sId) ? Table("players")[sId] as Dictionary<string, object> : null;
            if (dKept == null || GamesPlayed(dSave) >= GamesPlayed(dKept))
            {
                Table("players")[sId] = dSave;
                Save();
                dKept = dSave;
            }
            return Ok(dKept);
        }

        /// <summary>
        /// Another player's save with the same Facebook id is restored (mandatory); otherwise the save sent is kept
        /// under that Facebook id.
        /// </summary>
        private Reply ProcessVerifyPlayerSyncFacebook(Dictionary<string, string> dParams)
        {
            Dictionary<string, object> dSave = Json.Parse(Get(dParams, "player_json")) as Dictionary<string, object>;
            string sId = PlayerId(dSave);
            if (sId == string.Empty)
            {
                return Fail("INVALID_PLAYER");
            }
            string sFacebookId = Text(Player(dSave), "fb_id");
            foreach (KeyValuePair<string, object> pEntry in Table("players"))
            {
                Dictionary<string, object> dOther = pEntry.Value as Dictionary<string, object>;
                if (pEntry.Key != sId && sFacebookId != string.Empty && Text(Player(dOther), "fb_id") == sFacebookId)
                {
                    return Ok(new Dictionary<string, object> { { "mandatory", true }, { "existing", true }, { "player_save", dOther } });
                }
            }
            Table("players")[sId] = dSave;
            Save();
            return Ok(new Dictionary<string, object> { { "mandatory", false }, { "existing", false } });
        }
        #endregion

        #region Friends and rankings
        private Reply ProcessFacebookFriends(Dictionary<string, string> dParams)
        {
            List<object> lFriends = new List<object>();
            List<object> lSent = Json.Parse(Get(dParams, "friends_json")) as List<object>;
            if (lSent != null)
            {
                foreach (object pFriend in lSent)
                {
                    string sFacebookId = Text(pFriend as Dictionary<string, object>, "fb_id");
                    if (sFacebookId != string.Empty)
                    {
                        lFriends.Add(sFacebookId);
                    }
                }
            }
            Table("friends")[Get(dParams, "player_id")] = lFriends;
            Save();
            return Ok("OK");
        }

        /// <summary>
        /// The friends' player records (current_world, name, image_url, fb_id, stats_json...).
        /// </summary>
        private Reply RequestWorldFriends(Dictionary<string, string> dParams)
        {
            List<object> lList = new List<object>();
            foreach (Dictionary<string, object> dSave in Saves(Get(dParams, "player_id"), true))
            {
                lList.Add(RankingPlayer(dSave));
            }
            return Ok(new Dictionary<string, object> { { "world_id", ToLong(Get(dParams, "world_id")) }, { "list", lList } });
        }

        /// <summary>
        /// The score of each friend (or each player) who played the mission; the game adds the asking player itself.
        /// </summary>
        private Reply RequestMissionRank(Dictionary<string, string> dParams)
        {
            long lMissionId = ToLong(Get(dParams, "mission_id"));
            bool bFriendsOnly = !string.Equals(Get(dParams, "friends_only"), "False", StringComparison.OrdinalIgnoreCase);
            List<object> lList = new List<object>();
            foreach (Dictionary<string, object> dSave in Saves(Get(dParams, "player_id"), bFriendsOnly))
            {
                Dictionary<string, object> dMission = Mission(dSave, lMissionId);
                if (dMission != null)
                {
                    lList.Add(new Dictionary<string, object> { { "player", RankingPlayer(dSave) }, { "score", ToLong(Text(dMission, "score")) } });
                }
            }
            return Ok(new Dictionary<string, object> { { "mission_id", lMissionId }, { "list", lList } });
        }

        /// <summary>
        /// The other players' saves: all of them, or those whose Facebook id is among the player's friends.
        /// </summary>
        private List<Dictionary<string, object>> Saves(string sPlayerId, bool bFriendsOnly)
        {
            List<object> lFriends = Table("friends").ContainsKey(sPlayerId) ? Table("friends")[sPlayerId] as List<object> : null;
            List<Dictionary<string, object>> lSaves = new List<Dictionary<string, object>>();
            foreach (KeyValuePair<string, object> pEntry in Table("players"))
            {
                Dictionary<string, object> dSave = pEntry.Value as Dictionary<string, object>;
                if (pEntry.Key == sPlayerId || Player(dSave) == null)
                {
                    continue;
                }
                if (!bFriendsOnly || (lFriends != null && lFriends.Contains(Text(Player(dSave), "fb_id"))))
                {
                    lSaves.Add(dSave);
                }
            }
            return lSaves;
        }

        private static Dictionary<string, object> RankingPlayer(Dictionary<string, object> dSave)
        {
            Dictionary<string, object> dPlayer = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> pEntry in Player(dSave))
            {
                dPlayer[pEntry.Key] = pEntry.Value ?? string.Empty;
            }
            return dPlayer;
        }

        /// <summary>
        /// The mission entry ({mission_id, score, stars}, kept as JSON text in progression.missions) of a save.
        /// </summary>
        private static Dictionary<string, object> Mission(Dictionary<string, object> dSave, long lMissionId)
        {
            Dictionary<string, object> dProgression = dSave.ContainsKey("progression") ? dSave["progression"] as Dictionary<string, object> : null;
            List<object> lMissions = dProgression != null && dProgression.ContainsKey("missions") ? dProgression["missions"] as List<object> : null;
            if (lMissions != null)
            {
                foreach (object pMission in lMissions)
                {
                    Dictionary<string, object> dMission = Json.Parse(pMission as string) as Dictionary<string, object>;
                    if (dMission != null && ToLong(Text(dMission, "mission_id")) == lMissionId)
                    {
                        return dMission;
                    }
                }
            }
            return null;
        }
        #endregion

        #region Gifts and migrations
        private Reply RequestPendingGifts(Dictionary<string, string> dParams)
        {
            List<object> lPending = new List<object>();
            foreach (Dictionary<string, object> dGift in Records("gifts", Get(dParams, "player_id")))
            {
                if (!true.Equals(Value(dGift, "consumed")))
                {
                    Dictionary<string, object> dCopy = new Dictionary<string, object>(dGift);
                    dCopy.Remove("consumed");
                    lPending.Add(dCopy);
                }
            }
            return Ok(lPending);
        }

        private Reply ProcessConsumeGift(Dictionary<string, string> dParams)
        {
            foreach (Dictionary<string, object> dGift in Records("gifts", Get(dParams, "player_id")))
            {
                if (Text(dGift, "id") == Get(dParams, "gift_id"))
                {
                    dGift["consumed"] = true;
                    Save();
                    return Ok("OK");
                }
            }
            return Fail("GIFT_NOT_FOUND");
        }

        /// <summary>
        /// The player's migrations not yet completed, as {action, id}.
        /// </summary>
        private Reply ProcessCheckForMigrationActions(Dictionary<string, string> dParams)
        {
            List<object> lPending = new List<object>();
            foreach (Dictionary<string, object> dMigration in Records("migrations", Get(dParams, "player_id")))
            {
                if (!true.Equals(Value(dMigration, "completed")))
                {
                    lPending.Add(new Dictionary<string, object> { { "action", Value(dMigration, "action") }, { "id", Value(dMigration, "id") } });
                }
            }
            return Ok(lPending);
        }

        private Reply ProcessUpdateMigrationStatus(Dictionary<string, string> dParams)
        {
            foreach (Dictionary<string, object> dMigration in Records("migrations", Get(dParams, "player_id")))
            {
                if (Text(dMigration, "id") == Get(dParams, "migration_id"))
                {
                    dMigration["completed"] = string.Equals(Get(dParams, "completed"), "True", StringComparison.OrdinalIgnoreCase);
                    Save();
                    return Ok("OK");
                }
            }
            return Fail("MIGRATION_NOT_FOUND");
        }
        #endregion

        #region Purchases
        private Reply ProcessPreOrder(Dictionary<string, string> dParams)
        {
            return Ok(new Dictionary<string, object> { { "order_id", AddOrder(dParams, string.Empty) } });
        }

        /// <summary>
        /// A web checkout order; its gifts become pending gifts once paid.
        /// </summary>
        private Reply ProcessVirtualStorePreOrder(Dictionary<string, string> dParams)
        {
            return Ok(new Dictionary<string, object> { { "transaction_id", AddOrder(dParams, Get(dParams, "store")) } });
        }

        private string AddOrder(Dictionary<string, string> dParams, string sStore)
        {
            string sOrderId = NextId().ToString(CultureInfo.InvariantCulture);
            List<object> lOrders = List("orders");
            lOrders.Add(new Dictionary<string, object> {
                { "order_id", sOrderId }, { "player_id", Get(dParams, "player_id") }, { "product_id", Get(dParams, "product_id") },
                { "platform", Get(dParams, "platform") }, { "store", sStore }, { "price", Get(dParams, "price") },
                { "currency_code", Get(dParams, "currency_code") }, { "paid", false }, { "time", DateTimeOffset.UtcNow.ToUnixTimeSeconds() } });
            Save();
            return sOrderId;
        }

        /// <summary>
        /// Process{PC,Apple,Google,WindowsStore}Receipt: the product is the one the receipt names (Google's productId,
        /// the PC receipt's product_id); its open store pre-order is paid with it. Not paid unless a test paid that
        /// product for that player (SetPaid); a paid receipt gives the product's gifts as the result and keeps them as
        /// pending gifts until consumed.
        /// </summary>
        private Reply ProcessReceipt(Dictionary<string, string> dParams)
        {
            string sPlayerId = Get(dParams, "player_id");
            Dictionary<string, object> dReceipt = Json.Parse(Get(dParams, "receipt_data")) as Dictionary<string, object>;
            string sProductId = Text(dReceipt, "productId") != string.Empty ? Text(dReceipt, "productId") : Text(dReceipt, "product_id");
            Dictionary<string, object> dOrder = null;
            foreach (Dictionary<string, object> dEach in List("orders"))
            {
                if (Text(dEach, "player_id") == sPlayerId && Text(dEach, "product_id") == sProductId && Text(dEach, "store") == string.Empty && !true.Equals(Value(dEach, "paid")))
                {
                    dOrder = dEach;
                }
            }

            Dictionary<string, object> dCredit = null;
            foreach (Dictionary<string, object> dEach in List("credits"))
            {
                if (Text(dEach, "player_id") == sPlayerId && Text(dEach, "product_id") == sProductId)
                {
                    dCredit = dEach;
                }
            }
            List("receipts").Add(new Dictionary<string, object> {
                { "action", Get(dParams, "#act") }, { "player_id", sPlayerId }, { "product_id", sProductId },
                { "receipt_data", Get(dParams, "receipt_data") }, { "paid", dCredit != null }, { "time", DateTimeOffset.UtcNow.ToUnixTimeSeconds() } });
            if (dCredit == null)
            {
                Save();
                return Fail("NOT_PAID");
            }
            List("credits").Remove(dCredit);
            if (dOrder != null)
            {
                dOrder["paid"] = true;
            }
            List<object> lGifts = GiveProduct(sPlayerId, sProductId);
            Save();
            return Ok(lGifts);
        }

        /// <summary>
        /// A test's own call: pays the player's open web checkout order for the product (its gifts become pending),
        /// or else the player's next receipt for that product.
        /// </summary>
        public string SetPaid(string sPlayerId, string sProductId)
        {
            lock (m_dData)
            {
                foreach (Dictionary<string, object> dOrder in List("orders"))
                {
                    if (Text(dOrder, "player_id") == sPlayerId && Text(dOrder, "product_id") == sProductId && Text(dOrder, "store") != string.Empty && !true.Equals(Value(dOrder, "paid")))
                    {
                        dOrder["paid"] = true;
                        GiveProduct(sPlayerId, sProductId);
                        Save();
                        return "order " + Text(dOrder, "order_id") + " paid";
                    }
                }
                List("credits").Add(new Dictionary<string, object> { { "player_id", sPlayerId }, { "product_id", sProductId } });
                Save();
                return "next receipt paid";
            }
        }

        /// <summary>
        /// The product's gifts, from the settings: IAPInfo maps the identifier to the product name, ShoppingInfo
        /// gives the items of that product_name. They are added to the player's pending gifts.
        /// </summary>
        private List<object> GiveProduct(string sPlayerId, string sProductId)
        {
            string sName = sProductId;
            foreach (XElement pProduct in SettingsElements("IAPInfo.xml", "Product"))
            {
                if ((string)pProduct.Attribute("identifier") == sProductId)
                {
                    sName = (string)pProduct.Attribute("name");
                }
            }
            List<object> lGifts = new List<object>();
            foreach (XElement pItem in SettingsElements("ShoppingInfo.xml", "item"))
            {
                if ((string)pItem.Attribute("product_name") == sName)
                {
                    Dictionary<string, object> dGift = new Dictionary<string, object> {
                        { "id", NextId() }, { "item_type", (string)pItem.Attribute("item_type") }, { "item_name", sName },
                        { "quantity", ToLong((string)pItem.Attribute("quantity")) }, { "silent", 1L }, { "sender_id", 0L }, { "origin", 0L } };
                    lGifts.Add(new Dictionary<string, object>(dGift));
                    Records("gifts", sPlayerId).Add(dGift);
                }
            }
            return lGifts;
        }

        private IEnumerable<XElement> SettingsElements(string sFile, string sElement)
        {
            string sPath = Path.Combine(m_sSettingsFolder, sFile);
            return File.Exists(sPath) ? XDocument.Load(sPath).Root.Elements(sElement) : new XElement[0];
        }
        #endregion

        #region Kept data
        private Dictionary<string, object> Table(string sKey)
        {
            if (!(Value(m_dData, sKey) is Dictionary<string, object>))
            {
                m_dData[sKey] = new Dictionary<string, object>();
            }
            return (Dictionary<string, object>)m_dData[sKey];
        }

        private List<object> List(string sKey)
        {
            if (!(Value(m_dData, sKey) is List<object>))
            {
                m_dData[sKey] = new List<object>();
            }
            return (List<object>)m_dData[sKey];
        }

        /// <summary>
        /// The player's list in a table (gifts, migrations).
        /// </summary>
        private List<object> Records(string sTable, string sPlayerId)
        {
            if (!(Value(Table(sTable), sPlayerId) is List<object>))
            {
                Table(sTable)[sPlayerId] = new List<object>();
            }
            return (List<object>)Table(sTable)[sPlayerId];
        }

        private long NextId()
        {
            long lId = ToLong(Text(m_dData, "next_id")) + 1;
            m_dData["next_id"] = lId;
            return lId;
        }

        private void Save()
        {
            string sTemp = m_sDataFile + ".tmp";
            File.WriteAllText(sTemp, Json.Encode(m_dData));
            File.Move(sTemp, m_sDataFile, true);
        }
        #endregion

        #region Helpers
        public static Reply Ok(object pResult)
        {
            return new Reply { bPassed = true, pResult = pResult };
        }

        public static Reply Fail(string sError)
        {
            return new Reply { bPassed = false, pResult = sError };
        }

        public static string Get(Dictionary<string, string> dParams, string sKey)
        {
            string sValue;
            return dParams.TryGetValue(sKey, out sValue) && sValue != null ? sValue : string.Empty;
        }

        private static object Value(Dictionary<string, object> dTable, string sKey)
        {
            object pValue;
            return dTable != null && dTable.TryGetValue(sKey, out pValue) ? pValue : null;
        }

        private static string Text(Dictionary<string, object> dTable, string sKey)
        {
            object pValue = Value(dTable, sKey);
            return pValue == null ? string.Empty : Convert.ToString(pValue, CultureInfo.InvariantCulture);
        }

        private static long ToLong(string sValue)
        {
            long lValue;
            return long.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue) ? lValue : 0;
        }

        private static Dictionary<string, object> Player(Dictionary<string, object> dSave)
        {
            return Value(dSave, "player") as Dictionary<string, object>;
        }

        private static string PlayerId(Dictionary<string, object> dSave)
        {
            return Text(Player(dSave), "id");
        }

        private static long GamesPlayed(Dictionary<string, object> dSave)
        {
            return ToLong(Text(Player(dSave), "games_played"));
        }
        #endregion
    }
}
