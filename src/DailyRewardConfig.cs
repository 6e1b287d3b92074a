/*
 * Builds the daily-reward schedule from a downloaded XML file and hands it out by day number. The
 * constructor reads the DailyRewardsConfig text from GameDataDownloader, turns each Bonus element
 * into a Bonus holding DailyRewardInfo entries, keeps the list sorted by Day and reads an Enabled
 * flag. GetBonus maps any day count onto that sorted list in a cycle. The extension methods map a
 * reward type to a powerup type or to a localized name, and DailyRewardInfo.Description joins that
 * name with the amount.
 */
using UnityEngine;
using System.Collections.Generic;
using Solmevio.NGUI;
using Pooks;
using System.Xml.Linq;

#region DailyRewardConfig
public class DailyRewardConfig
{

    #region members
    private bool m_bInitialized = false;
    /// <summary>
    /// Kept in ascending Day order by the sort in the constructor, so list position, not the Day
    /// value, is what GetBonus indexes.
    /// </summary>
    private List<Bonus> m_lBonus = new List<Bonus>();
    #endregion

    #region properties
    public bool Enabled { get; private set; }
    #endregion

    //--------------------------------------------------------------------------------------------

    #region general
    public DailyRewardConfig()
    {
        string szContent = string.Empty;

        // XDocument.Parse throws on malformed text. If the root element is not named
        // DailyRewardConfig, rootElement is null and the loop below throws, so construction fails
        // as a whole.
        szContent = GameDataDownloader.GetInstance().GetFile(GameDataDownloader.FILES.DailyRewardsConfig);

        XDocument doc = XDocument.Parse(szContent);
        XElement rootElement = doc.Element("DailyRewardConfig");

        // Staggered Dailies
        foreach (XElement element in rootElement.Elements("Bonus"))
        {
            string elementName = element.Name.ToString();
            if (!elementName.Contains("Bonus"))
                continue;
            XAttribute idAttribute = element.Attribute("id");
            int id = 0;
            // A Bonus without a numeric id is dropped silently, while the other bonuses still
            // load.
            if (idAttribute == null || !int.TryParse(idAttribute.Value, out id))
                continue;
            List<DailyRewardInfo> lRewards = new List<DailyRewardInfo>();
            foreach (XElement subElement in element.Elements("Reward"))
            {
                XAttribute nameAttribute = subElement.Attribute("name");
                // Enum.Parse is case-sensitive here. An unknown name throws ArgumentException and
                // a missing name attribute throws NullReferenceException, either of which aborts
                // the whole constructor rather than skipping the reward.
                DailyRewardType eType = (DailyRewardType)System.Enum.Parse(typeof(DailyRewardType), nameAttribute.Value);
                XAttribute amountAttribute = subElement.Attribute("amount");
                // A missing or non-integer amount likewise throws and stops construction.
                int iAmount = int.Parse(amountAttribute.Value);
                DailyRewardInfo info = new DailyRewardInfo(eType, iAmount);
                lRewards.Add(info);
            }
            Bonus bonus = new Bonus(id, lRewards.ToArray());
            m_lBonus.Add(bonus);
            // Re-sorting after each add leaves the list ordered by Day once the loop ends. Bonuses
            // that share a Day have no guaranteed order, because List.Sort is not stable.
            m_lBonus.Sort(BonusComparer);
        }

        // Is enabled
        XElement enabledElement = rootElement.Element("Enabled");
        bool bEnabled = false;
        if (enabledElement != null)
            bool.TryParse(enabledElement.Value, out bEnabled);
        this.Enabled = bEnabled;

        // The flag is set only once parsing has finished, so the getters below never read a
        // half-filled list.
        m_bInitialized = true;
    }

    protected int BonusComparer(Bonus pFirst, Bonus pSecond)
    {
        // Ascending order by Day: comparing days 5 and 2 gives 3, which is positive, so day 2
        // sorts first.
        return pFirst.Day - pSecond.Day;
    }

    public int GetNumberDays()
    {
        if (m_bInitialized)
        {
            return m_lBonus.Count;
        }

        return 0;
    }

    public Bonus GetBonus(int iDay)
    {
        if (m_bInitialized)
        {
            // Days wrap around the schedule: with 7 bonuses, iDay 9 gives (9 - 1) % 7 = 1, the
            // second entry. iDay must be 1 or more and the list non-empty: iDay 0 gives -1, which
            // is out of range, and an empty list divides by zero.
            int iIndex = (iDay - 1) % m_lBonus.Count;
            return m_lBonus[iIndex];
        }

        return null;
    }
    #endregion
}
#endregion

//--------------------------------------------------------------------------------------------

#region DailyRewardInfo
public class DailyRewardInfo
{
    #region properties
    public DailyRewardType Type { get; set; }
    public int Amount { get; private set; }
    public string Description
    {
        get
        {
            // Zero and negative amounts also take the singular name: Amount 3 of LIFE gives "3 "
            // followed by the text for "life_rewards".
            bool bSingular = Amount <= 1;
			string szReward = Type.GetRewardNameLocalized(bSingular);
            return Amount.ToString() + " " + szReward;
        }
    }
    #endregion

    #region general
    public DailyRewardInfo(DailyRewardType eType, int iAmount)
    {
        this.Type = eType;
        this.Amount = iAmount;
    }
    #endregion

}
#endregion

//--------------------------------------------------------------------------------------------

#region Bonus
public class Bonus
{
    #region properties
    public int Day { get; private set; }
    public DailyRewardInfo[] Rewards { get; private set; }
    #endregion

    #region general
    public Bonus(int iDay, DailyRewardInfo[] lRewards)
    {
        this.Day = iDay;
        this.Rewards = lRewards;
    }
    #endregion
}
#endregion

//--------------------------------------------------------------------------------------------

#region DailyRewardExtensions
public static class DailyRewardExtensions
{
    #region methods
    /// <summary>
    /// Converts a reward type into the matching powerup type for the types handled below.
    /// </summary>
    public static Pooks.PowerupType? GetPowerupType(this DailyRewardType eType)
    {
        switch (eType)
        {
            case DailyRewardType.MOVES_POWERUP:
                return PowerupType.MOVES;
            case DailyRewardType.SHUFFLE_POWERUP:
                return PowerupType.SHUFFLE;
            case DailyRewardType.SWITCH_POWERUP:
                return PowerupType.SWITCH;
            case DailyRewardType.TIME_POWERUP:
                return PowerupType.TIME;
            case DailyRewardType.UNDO_POWERUP:
                return PowerupType.UNDO;
            case DailyRewardType.VANISH_POWERUP:
                return PowerupType.VANISH;

            case DailyRewardType.SHUFFLE_SP:
                return PowerupType.ShufflePvp;
            case DailyRewardType.BLOCK_SP:
                return PowerupType.Block;
            case DailyRewardType.SPAWNPOTION_SP:
                return PowerupType.SpawnPotion;
            case DailyRewardType.FREEZEPOTION_SP:
                return PowerupType.FreezePotion;
            case DailyRewardType.BOMBPOTION_SP:
                return PowerupType.BombPotion;
            case DailyRewardType.FIXEDPOTION_SP:
                return PowerupType.FixedPotion;
            case DailyRewardType.DARKPOTION_SP:
                return PowerupType.DarkPotion;
            case DailyRewardType.UNBLOCK_SP:
                return PowerupType.Unblock;
            case DailyRewardType.SUPERUNBLOCK_SP:
                return PowerupType.SuperUnblock;
            case DailyRewardType.LEVELUP_SP:
                return PowerupType.LevelUp;
            case DailyRewardType.RAININGPOTION_SP:
                return PowerupType.RainingPotion;
            case DailyRewardType.SILENCE_SP:
                return PowerupType.SilencePower;
            case DailyRewardType.BLOCKING_SP:
                return PowerupType.BlockingPower;
            case DailyRewardType.HIDDENBLOCKING_SP:
                return PowerupType.HiddenBlockingPower;
        }

        // LIFE, and any type not handled above such as CRYSTAL, gives null, which callers test
        // with HasValue.
        return null;
    }

    public static string GetRewardNameLocalized(this DailyRewardType eType, bool bSingular)
    {
        // The key is a per-type prefix plus this suffix: SHUFFLE_SP in the plural looks up
        // "PVP_SP_SHUFFLEPVP_rewards".
        string szSuffix = "_reward";
        if (!bSingular)
            szSuffix = "_rewards";

        switch (eType)
        {
            case DailyRewardType.MOVES_POWERUP:
                return StringTable.GetText("moves" + szSuffix);
            case DailyRewardType.SHUFFLE_POWERUP:
                return StringTable.GetText("shuffle" + szSuffix);
            case DailyRewardType.SWITCH_POWERUP:
                return StringTable.GetText("switch" + szSuffix);
            case DailyRewardType.TIME_POWERUP:
                return StringTable.GetText("time" + szSuffix);
            case DailyRewardType.UNDO_POWERUP:
                return StringTable.GetText("undo" + szSuffix);
            case DailyRewardType.VANISH_POWERUP:
                return StringTable.GetText("vanish" + szSuffix);
            case DailyRewardType.LIFE:
                return StringTable.GetText("life" + szSuffix);

            case DailyRewardType.SHUFFLE_SP:
                return StringTable.GetText("PVP_SP_SHUFFLEPVP" + szSuffix);
            case DailyRewardType.BLOCK_SP:
                return StringTable.GetText("PVP_SP_BLOCK" + szSuffix);
            case DailyRewardType.SPAWNPOTION_SP:
                return StringTable.GetText("PVP_SP_SPAWNPOTION" + szSuffix);
            case DailyRewardType.FREEZEPOTION_SP:
                return StringTable.GetText("PVP_SP_FREEZEPOTION" + szSuffix);
            case DailyRewardType.BOMBPOTION_SP:
                return StringTable.GetText("PVP_SP_BOMBPOTION" + szSuffix);
            case DailyRewardType.FIXEDPOTION_SP:
                return StringTable.GetText("PVP_SP_FIXEDPOTION" + szSuffix);
            case DailyRewardType.DARKPOTION_SP:
                return StringTable.GetText("PVP_SP_DARKPOTION" + szSuffix);
            case DailyRewardType.UNBLOCK_SP:
                return StringTable.GetText("PVP_SP_UNBLOCK" + szSuffix);
            case DailyRewardType.SUPERUNBLOCK_SP:
                return StringTable.GetText("PVP_SP_SUPERUNBLOCK" + szSuffix);
            case DailyRewardType.LEVELUP_SP:
                return StringTable.GetText("PVP_SP_LEVELUP" + szSuffix);
            case DailyRewardType.RAININGPOTION_SP:
                return StringTable.GetText("PVP_SP_RAININGPOTION" + szSuffix);
            case DailyRewardType.SILENCE_SP:
                return StringTable.GetText("PVP_SP_SILENCEPOWER" + szSuffix);
            case DailyRewardType.BLOCKING_SP:
                return StringTable.GetText("PVP_SP_BLOCKINGPOWER" + szSuffix);
            case DailyRewardType.HIDDENBLOCKING_SP:
                return StringTable.GetText("PVP_SP_HIDDENBLOCKINGPOWER" + szSuffix);
        }

        // Every type not handled above, CRYSTAL included, falls back to the crystal text.
        return StringTable.GetText("crystal" + szSuffix);
    }
    #endregion
}
#endregion

//--------------------------------------------------------------------------------------------
