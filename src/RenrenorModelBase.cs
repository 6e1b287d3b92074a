using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of the table models: a row held as text values by column name. Subclasses name the
/// table, its primary key and columns in their constructor and read and write the columns
/// through typed properties. Save, Insert and Delete go through the data manager that was set.
/// </summary>
public abstract class RenrenorModelBase : IRenrenorModel
{
    protected string m_sPrimaryKey;
    protected string m_sTableName;
    protected string[] m_vFields;

    protected Dictionary<string, string> m_dData = new Dictionary<string, string>();
    protected List<string> m_lChangedFields = new List<string>();

    protected IRenrenorDataManager m_pDataManager;
    protected IEncryption m_pEncryption;

    /// <summary>
    /// A new row starts with the subclass defaults (LoadDefaultData).
    /// </summary>
    protected RenrenorModelBase()
    {
        LoadDefaultData();
    }

    public string GetPrimaryKey()
    {
        return m_sPrimaryKey;
    }

    public string GetTableName()
    {
        return m_sTableName;
    }

    public List<string> GetFields(bool bOnlyChanged)
    {
        if (bOnlyChanged)
        {
            return new List<string>(m_lChangedFields);
        }
        return new List<string>(m_vFields ?? new string[0]);
    }

    #region Values
    public void SetData(string sField, string sValue)
    {
        m_dData[sField] = sValue;
        if (!m_lChangedFields.Contains(sField))
        {
            m_lChangedFields.Add(sField);
        }
    }

    /// <summary>
    /// Null for a column that holds no value.
    /// </summary>
    public string GetString(string sField)
    {
        string sValue;
        m_dData.TryGetValue(sField, out sValue);
        return sValue;
    }

    /// <summary>
    /// 0 for a column that holds no number.
    /// </summary>
    public int GetInt(string sField)
    {
        int iValue;
        int.TryParse(GetString(sField), out iValue);
        return iValue;
    }

    public long GetLong(string sField)
    {
        long lValue;
        long.TryParse(GetString(sField), out lValue);
        return lValue;
    }

    /// <summary>
    /// Takes the row as stored: the values replace those held and nothing counts as changed.
    /// </summary>
    public bool Load(Dictionary<string, string> dData)
    {
        if (dData == null)
        {
            return false;
        }
        foreach (KeyValuePair<string, string> pPair in dData)
        {
            m_dData[pPair.Key] = pPair.Value;
        }
        m_lChangedFields.Clear();
        return true;
    }

    /// <summary>
    /// Sets every entry of the table as a column value, as text.
    /// </summary>
    public void FromHashtable(Hashtable pHash)
    {
        foreach (DictionaryEntry pEntry in pHash)
        {
            SetData(pEntry.Key.ToString(), pEntry.Value != null ? pEntry.Value.ToString() : null);
        }
    }
    #endregion

    #region Storage
    public void SetDataManager(IRenrenorDataManager pManager)
    {
        m_pDataManager = pManager;
    }

    public void SetEncryptionProvider(IEncryption pEncryption)
    {
        m_pEncryption = pEncryption;
    }

    public bool Save()
    {
        if (m_pDataManager == null)
        {
            return false;
        }
        PrepareforSave();
        bool bSaved = m_pDataManager.Save(this);
        if (bSaved)
        {
            m_lChangedFields.Clear();
        }
        return bSaved;
    }

    /// <summary>
    /// The id of the new row, or -1 without a data manager.
    /// </summary>
    public long Insert()
    {
        if (m_pDataManager == null)
        {
            return -1;
        }
        PrepareforInsert();
        long lId = m_pDataManager.Insert(this);
        m_lChangedFields.Clear();
        return lId;
    }

    public bool Delete()
    {
        return m_pDataManager != null && m_pDataManager.Delete(this);
    }

    public virtual void LoadDefaultData()
    {
    }

    public virtual void PrepareforInsert()
    {
    }

    public virtual void PrepareforSave()
    {
    }
    #endregion
}
