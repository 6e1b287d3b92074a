/*
 * Keeps a player's PvP powerup loadout and recent per-session play counts, and reads the static
 * definition of each powerup. PvpData holds a list of PowerupItem slots. Equip fills the first
 * empty slot or appends a new one. A slot equipped with bAllowSell stays pending until Commit
 * marks it bought, or until Unequip or Revert clears it and fires the revert callback.
 * FromJsonObject must run before the slot methods, because it creates the slot list and several
 * methods use that list without a null check. Session counts live in a newest-first list that
 * InitSessionPlays opens and AddGamePlayed updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Solmevio.JSON;
using Solmevio.Patterns;
using UnityEngine;

namespace Pooks
{
    public class PvpData : JsonObjectData
    {
        /// <summary>
        /// One equipped slot. Unequipping keeps the slot object in the list with type None, so slot
        /// indices stay stable and Equip can reuse the slot.
        /// </summary>
        [System.Diagnostics.DebuggerDisplayAttribute("{DebuggerDisplay}")]
        public class PowerupItem : JsonObjectData
        {
            protected PowerupType m_ePowerup;
            /// <summary>
            /// True while the slot is equipped but not yet bought; Commit clears it, and MaySell
            /// only counts it when the type is not None.
            /// </summary>
            public bool m_bMaySell;
            public bool m_bFromAutoBuy;

            /// <summary>
            /// Tags for internal management purposes.
            /// Used for multiple buy management.
            /// </summary>
            protected HashSet<string> m_pTags;

            public PowerupItem() { }

            public PowerupType GetPowerupType()
            {
                return m_ePowerup;
            }

            /// <summary>
            /// Changing to a different type drops all tags, since they belong to the previous
            /// powerup. The pending flag is always cleared, so callers that want a pending slot
            /// must set m_bMaySell afterwards, as Equip does.
            /// </summary>
            public void SetPowerupType(PowerupType ePowerup)
            {
                if (m_ePowerup != ePowerup)
                {
                    m_pTags = null;
                }
                
                m_ePowerup = ePowerup;
                m_bMaySell = false;
            }

            // IJsonObject interface
            public override void FromJsonObject(JsonObjectHelper pData)
            {
                base.FromJsonObject(pData);

                if (pData.IsInitialized())
                {
                    m_ePowerup = pData.GetEnum<PowerupType>("powerup");

                    // Retrieve tags
                    if (pData.ContainsKey("tags"))
                    {
                        // Tags are replaced only when the key is present; without it the existing
                        // set, which is null on a fresh item, is kept.
                        string[] vTags = pData.ToStringArray("tags");
                        m_pTags = new HashSet<string>(vTags);
                    }
                }
            }

            /// <summary>
            /// Creates the set on first use, so HasTag and RemoveTag also leave an empty set
            /// behind, which ToJsonHashtable then writes as an empty tags array.
            /// </summary>
            protected HashSet<string> GetTag()
            {
                if (m_pTags == null)
                {
                    m_pTags = new HashSet<string>();
                }
                return m_pTags;
            }

            /// <summary>
            /// Add a new tag to this item.
            /// </summary>
            /// <param name="sTag"></param>
            /// <returns>true if the tag does not already exist</returns>
            public bool AddTag(string sTag)
            {
                return GetTag().Add(sTag);
            }

            public bool RemoveTag(string sTag)
            {
                return GetTag().Remove(sTag);
            }

            public bool HasTag(string sTag)
            {
                return GetTag().Contains(sTag);
            }

            public override Hashtable ToJsonHashtable()
            {
                Hashtable hData = new Hashtable();

                // The type goes out as its enum name, which FromJsonObject reads back with
                // GetEnum; tags are written only once the set exists.
                hData["powerup"] = m_ePowerup.ToString();
                hData["sell"] = m_bMaySell;
                if (m_pTags != null)
                {
                    string[] vTags = new string[m_pTags.Count];
                    m_pTags.CopyTo(vTags);
                    hData["tags"] = vTags;
                }

                return hData;
            }

            /// <summary>
            /// An empty slot is never pending, whatever its flag says.
            /// </summary>
            public bool MaySell()
            {
                return m_bMaySell && m_ePowerup != PowerupType.None;
            }

            /// <summary>
            /// Example: a pending slot of type X with tags a and b shows as Type = X (Pending)[a,
            /// b]; an empty tag set adds nothing.
            /// </summary>
            public string DebuggerDisplay
            {
                get
                {
                    string sTags = string.Empty;
                    if (m_pTags != null && m_pTags.Count > 0)
                    {
                        string[] vTags = new string[m_pTags.Count];
                        m_pTags.CopyTo(vTags);
                        sTags = "[" + string.Join(", ", vTags) + "]";
                    }
                    return string.Format("Type = {0} {1}{2}", m_ePowerup.ToString(), m_bMaySell ? "(Pending)" : string.Empty, sTags);
                }
            }
        }

        /// <summary>
        /// Equipped slots in order; null until FromJsonObject runs.
        /// </summary>
        protected List<PowerupItem> m_lEquippedPowerups;
        /// <summary>
        /// Play counts per session, newest first; index 0 is the current session.
        /// </summary>
        protected List<int> m_lGamesPlayed;
        /// <summary>
        /// Called with the old type whenever Unequip or Revert clears a pending slot.
        /// </summary>
        protected Action<PowerupType> m_delOnRevert = null;

        /// <summary>
        /// Games played in the current session; mirrored into m_lGamesPlayed[0] by AddGamePlayed.
        /// </summary>
        protected int m_iGamesPlayed = 0;

        // Init
        public PvpData() { }

        // IJsonObject interface
        public override Hashtable ToJsonHashtable()
        {
            Hashtable hData = new Hashtable();

            // Each key is left out while its list is null; slots go out as an array of PowerupItem
            // objects.
            if (m_lEquippedPowerups != null)
	        {
                hData["m_lEquippedPowerups"] = m_lEquippedPowerups.ToArray();
	        }

            if (m_lGamesPlayed != null)
            {
                hData["m_lGamesPlayed"] = GetGamesPlayed();
            }

            return hData;
        }

        // Init
        public override void FromJsonObject(JsonObjectHelper pData)
        {
            base.FromJsonObject(pData);

            // A fresh list replaces any earlier one on every load, even when the data is empty, so
            // the slot methods have a list after this call.
            m_lEquippedPowerups = new List<PowerupItem>(4);

            if (pData.IsInitialized())
            {
                if (!pData.IsNull("m_lEquippedPowerups"))
                {
                    PowerupItem[] vEquippedPowerups = JsonObjectHelper.ParseJsonArray<PowerupItem>(pData.ToArray("m_lEquippedPowerups"));
                    m_lEquippedPowerups.AddRange(vEquippedPowerups);
                }

                if (!pData.IsNull("m_lGamesPlayed"))
                {
                    // Without saved history, the existing m_lGamesPlayed is kept as it is.
                    m_lGamesPlayed = new List<int>(pData.ToIntArray("m_lGamesPlayed"));
                }
            }
            else
            {
                RenrenorDebug.LogError("m_pPvpData data is null");
            }
        }

        /// <summary>
        /// Gets the equipped powerup at the given index.
        /// </summary>
        /// <param name="iIndex">index to get. 0 is first item, 1 is second item and 2 is third item</param>
        /// <returns></returns>
        public PowerupType GetEquippedPowerup(int iIndex)
        {
            // An index outside the list and a null slot both read as None, so callers can probe
            // slots freely once the list exists.
            PowerupType ePowerup = PowerupType.None;
            if (iIndex < 0 || iIndex >= m_lEquippedPowerups.Count)
            {
            }
            else
            {
                if (m_lEquippedPowerups[iIndex] != null)
                {
                    ePowerup = m_lEquippedPowerups[iIndex].GetPowerupType();
                }
            }
            return ePowerup;
        }
        /// <summary>
        /// Gets the all equipped powerups.
        /// </summary>
        /// <returns></returns>
        public PowerupType[] GetEquippedPowerupAll()
        {
            // Returns one entry per slot, with empty ones as None: slots [X, empty] give [X,
            // None].
            List<PowerupType> lPowerups = new List<PowerupType>(4);
            if (m_lEquippedPowerups != null)
            {
                for (int i=0; i<m_lEquippedPowerups.Count; i++)
                {
                    lPowerups.Add(GetEquippedPowerup(i));
                }
            }
            else
            {
                RenrenorDebug.LogError("equipped powerups are null");
            }
            return lPowerups.ToArray();
        }

        public bool IsEquippedPowerup(PowerupType ePowerup)
        {
            bool bEquipped = false;
            if (m_lEquippedPowerups != null)
            {
                // Passing None matches any empty or null slot.
                for (int i = 0; i < m_lEquippedPowerups.Count; i++)
                {
                    if (ePowerup == GetEquippedPowerup(i))
                    {
                        bEquipped = true;
                        break;
                    }
                }
            }
            return bEquipped;
        }
        /// <summary>
        /// Gets the first equipped powerup item of the given type.
        /// </summary>
        /// <param name="ePowerupType"></param>
        /// <returns></returns>
        public PowerupItem GetEquippedPowerup(PowerupType ePowerupType)
        {
            // Returns the first item of that type, or null when none is equipped; asking for None
            // returns the first emptied item.
            PowerupItem result = null;
            for (int i = 0; i < m_lEquippedPowerups.Count; i++)
            {
                if (m_lEquippedPowerups[i].GetPowerupType() == ePowerupType)
                {
                    result = m_lEquippedPowerups[i];
                    break;
                }
            }
            return result;
        }

        public int GetFirstEmptyIndex()
        {
            // Returns the first slot whose type is None, or Count when all are filled, which Equip
            // treats as append: [X, None, Y] gives 1, and [X, Y] gives 2.
            int i = 0;
            for (i = 0; i < m_lEquippedPowerups.Count; i++)
            {
                if (GetEquippedPowerup(i) == PowerupType.None)
                {
                    break;
                }
            }
            return i;
        }

        /// <summary>
        /// Equip the given powerup in the first available slot.
        /// </summary>
        /// <param name="ePowerup"></param>
        /// <returns></returns>
        public int Equip(PowerupType ePowerup, bool bAllowSell)
        {
            // Returns the slot used, or -1 when the list has not been loaded. There is no slot
            // limit here; the list grows when every slot is filled.
            int iIndex = -1;
            if (m_lEquippedPowerups != null)
            {
                iIndex = GetFirstEmptyIndex();
                
                PowerupItem pItem = null;

                if (iIndex == m_lEquippedPowerups.Count)
                {
                    pItem = new PowerupItem();
                    pItem.SetPowerupType(ePowerup);
                    m_lEquippedPowerups.Add(pItem);
                }
                else
                {
                    pItem = m_lEquippedPowerups[iIndex];
                    // Reusing an emptied slot goes through SetPowerupType, which drops tags left
                    // over from a different earlier type.
                    pItem.SetPowerupType(ePowerup);
                }

                if (pItem != null)
                {
                    // Set after SetPowerupType, because that call clears the flag.
                    pItem.m_bMaySell = bAllowSell;
                }
            }
            return iIndex;
        }

        /// <summary>
        /// Unequip the given powerup in the first instance.
        /// </summary>
        /// <param name="ePowerup"></param>
        /// <returns></returns>
        public int Unequip(PowerupType ePowerup)
        {
            int iIndex = -1;
            if (m_lEquippedPowerups != null)
            {
                for (int i = 0; i < m_lEquippedPowerups.Count; i++)
                {
                    if (GetEquippedPowerup(i) == ePowerup)
                    {
                        iIndex = i;
                        PowerupItem pItem = m_lEquippedPowerups[i];
                        // Read before clearing, because MaySell is false once the type is None.
                        bool bRevert = pItem.MaySell();
                        // The slot object stays in the list as an empty slot.
                        pItem.SetPowerupType(PowerupType.None);
                        if (bRevert)
                        {
                            TriggerRevert(ePowerup);
                        }
                        break;
                    }
                }
            }
            // Returns the slot index, or -1 when the type is not equipped.
            return iIndex;
        }

        public bool Commit()
        {
            // Turns every pending slot into a bought one. The result is true when any flag
            // changed, which tells the caller there is something to save.
            bool bSave = false;
            for (int i = 0; i < m_lEquippedPowerups.Count; i++)
            {
                if (m_lEquippedPowerups[i] != null)
                {
                    if (m_lEquippedPowerups[i].MaySell())
                    {
                        m_lEquippedPowerups[i].m_bMaySell = false;
                        bSave = true;
                    }
                }
            }
            return bSave;
        }

        /// <summary>
        /// Adds tag for the given equipped powerup. 
        /// This is used internally for management purposes.
        /// </summary>
        /// <param name="ePowerup"></param>
        /// <param name="sTag"></param>
        public void AddTag(PowerupType ePowerup, string sTag)
        {
            // Applies only to the first equipped item of that type; nothing happens when it is not
            // equipped.
            PowerupItem pItem = this.GetEquippedPowerup(ePowerup);
            if (pItem != null)
            {
                pItem.AddTag(sTag);
                Debug.Log("AddTag: " + sTag + " for " + ePowerup);
            }
        }

        public bool HasTag(PowerupType ePowerup, string sTag)
        {
            bool bResult = false;
            PowerupItem pItem = this.GetEquippedPowerup(ePowerup);
            if (pItem != null)
            {
                bResult = pItem.HasTag(sTag);
            }
            return bResult;
        }

        /// <summary>
        /// Reverts all equipped powerups that are not committed (not bought) to none.
        /// </summary>
        public void Revert(Action<PowerupType> delOnRevert = null)
        {
            // Each pending slot is emptied and reported first to the stored callback and then to
            // delOnRevert; bought slots are left alone. Every slot must be non-null here.
            for (int i = 0; i < m_lEquippedPowerups.Count; i++)
            {
                PowerupItem pItem = m_lEquippedPowerups[i];
                if (pItem.MaySell())
                {
                    PowerupType eOldPowerup = pItem.GetPowerupType();
                    pItem.SetPowerupType(PowerupType.None);
                    TriggerRevert(eOldPowerup);
                    if (delOnRevert != null)
                    {
                        delOnRevert(eOldPowerup);
                    }
                }
            }
        }

        protected void TriggerRevert(PowerupType ePowerupType)
        {
            if (m_delOnRevert != null)
            {
                m_delOnRevert(ePowerupType);
            }
        }

        /// <summary>
        /// Sets the revert callback.
        /// </summary>
        /// <param name="delOnRevert"></param>
        public void SetRevertDelegate(Action<PowerupType> delOnRevert)
        {
            m_delOnRevert = delOnRevert;
        }

        /// <summary>
        /// Retrieves all powerups that are revertable (not bought).
        /// </summary>
        /// <returns></returns>
        public PowerupType[] GetRevertableAll()
        {
            // Types of the pending slots in slot order, which are the slots Revert would clear.
            List<PowerupType> lRevertable = new List<PowerupType>(m_lEquippedPowerups.Count);
            for (int i = 0; i < m_lEquippedPowerups.Count; i++)
            {
                PowerupItem pItem = m_lEquippedPowerups[i];
                if (pItem.MaySell())
                {
                    lRevertable.Add(pItem.GetPowerupType());
                }
            }
            return lRevertable.ToArray();
        }
        /// <summary>
        /// Unequips all equipped powerups.
        /// </summary>
        public void UnequipAll()
        {
            // Empties every slot without firing revert callbacks; SetPowerupType also clears
            // pending flags, so pending items are cleared without notice to either callback.
            for (int i = 0; i < m_lEquippedPowerups.Count; i++)
            {
                PowerupItem pItem = m_lEquippedPowerups[i];
                pItem.SetPowerupType(PowerupType.None);
            }
        }

        public void SetSellable(int iIndex, bool bMaySell)
        {
            // iIndex must be a valid slot index; the List indexer throws otherwise.
            m_lEquippedPowerups[iIndex].m_bMaySell = bMaySell;
        }

        public void AddGamePlayed()
        {
            // The counter goes up even without a session; it only reaches the history once
            // InitSessionPlays has added index 0.
            m_iGamesPlayed++;
            if (m_lGamesPlayed == null || m_lGamesPlayed.Count == 0)
            {
                RenrenorDebug.LogError("please init a session first");
                return;
            }
            m_lGamesPlayed[0] = m_iGamesPlayed;
        }

        public int GetCurrentGamesPlayed()
        {
            return m_iGamesPlayed;
        }
        public int[] GetGamesPlayed()
        {
            if (m_lGamesPlayed != null)
            {
                return m_lGamesPlayed.ToArray();
            }

            // With no history, returns a one-element array holding 0.
            return new int[1];
        }

        public void InitSessionPlays()
        {
            m_iGamesPlayed = 0;
            if (m_lGamesPlayed == null)
            {
                m_lGamesPlayed = new List<int>(10);
            }
            // New sessions go in front, so the history reads newest first.
            m_lGamesPlayed.Insert(0, m_iGamesPlayed);
            
            // Falls back to 10 when GameDefs is not available.
            int iMaxCount = 10;

            if (SingletonClass<GameManager>.GetInstance().GameDefs != null)
            {
                iMaxCount = SingletonClass<GameManager>.GetInstance().GameDefs.GetPvpMaxSessionSave();
            }

            if (m_lGamesPlayed.Count > iMaxCount)
            {
                // Keeps the newest iMaxCount entries: with a limit of 3, [5, 2, 7] becomes [0, 5,
                // 2, 7] after the insert and [0, 5, 2] here.
                m_lGamesPlayed.RemoveRange(iMaxCount, m_lGamesPlayed.Count - iMaxCount);
            }
        }
    }

    /// <summary>
    /// Static definition of one powerup, filled by reflection from a JSON record whose keys are
    /// named in each JsonFieldAttribute; for example, BuyPrice fills m_iPrice and TextIdName fills
    /// m_sLokakiName.
    /// </summary>
    [System.Diagnostics.DebuggerDisplayAttribute("{DebuggerDisplay}")]
    public class PowerupPvpData : ReflectedJsonObjectData
    {
        [JsonFieldAttribute("Name")]
        protected PowerupType m_ePowerupType;
        [JsonFieldAttribute("Category")]
        protected PowerupCategory m_eCategory;
        [JsonFieldAttribute("LifeTime")]
        protected float m_fLifeTime;
        [JsonFieldAttribute("StartCoolDown")]
        protected float m_fStartCoolDown;
        [JsonFieldAttribute("CoolDown")]
        protected float m_fCoolDown;
        [JsonFieldAttribute("TurnCount")]
        protected int m_iTurnCount;
        [JsonFieldAttribute("TurnWait")]
        protected int m_iTurnWait;
        [JsonFieldAttribute("CastTarget")]
        protected PowerupCastTarget m_eCastTarget;
        [JsonFieldAttribute("CastLimit")]
        protected int m_iCastLimit;
        [JsonFieldAttribute("Visibility")]
        protected PowerupVisibility m_eVisibility;
        [JsonFieldAttribute("PotionCount")]
        protected int m_iPotionCount;
        [JsonFieldAttribute("BuyPrice")]
        protected int m_iPrice;
        [JsonFieldAttribute("BuyAmount")]
        protected int m_iBuyAmount;
        [JsonFieldAttribute("UnlockStage")]
        protected int m_iUnlockStage;
        [JsonFieldAttribute("TextIdName")]
        protected string m_sLokakiName;
        [JsonFieldAttribute("TextIdDescription")]
        protected string m_sLokakiDescription;
        [JsonFieldAttribute("BotData")]
        protected string m_sBotData;

        // Init
        public PowerupPvpData() { }

        // Init
        protected override void FromJsonObjectReflection(JsonObjectHelper pData)
        {
            // Starts from None, so a type from an earlier fill is not kept if the base fill leaves
            // this field untouched.
            m_ePowerupType = PowerupType.None;
            base.FromJsonObjectReflection(pData);
        }

        public PowerupType GetPowerupType()
        {
            return m_ePowerupType;
        }

        public PowerupCategory GetCategory()
        {
            return m_eCategory;
        }

        public float GetLifeTime()
        {
            return m_fLifeTime;
        }

        public float GetStartCoolDown()
        {
            return m_fStartCoolDown;
        }

        public float GetCoolDown()
        {
            return m_fCoolDown;
        }

        public int GetTurnCount()
        {
            return m_iTurnCount;
        }

        public int GetTurnWait()
        {
            return m_iTurnWait;
        }
                
        public PowerupCastTarget GetCastTarget()
        {
            return m_eCastTarget;
        }

        public int GetCastLimit()
        {
            return m_iCastLimit;
        }

        public PowerupVisibility GetVisibility()
        {
            return m_eVisibility;
        }

        public int GetPotionCount()
        {
            return m_iPotionCount;
        }

        public int GetPrice()
        {
            return m_iPrice;
        }

        public int GetBuyAmount()
        {
            return m_iBuyAmount;
        }

        public int GetUnlockStage()
        {
            return m_iUnlockStage;
        }
        public string GetTextIdName()
        {
            return m_sLokakiName;
        }
        public string GetTextIdDescription()
        {
            return m_sLokakiDescription;
        }
        public string GetBotData()
        {
            return m_sBotData;
        }

        public string DebuggerDisplay
        {
            // Shows as type: category.
            get { return String.Format("{0}: {1}", m_ePowerupType, m_eCategory); }
        }
    }
}
