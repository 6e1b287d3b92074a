/*
 * Contract for a stored record: it names its table and primary key, lists all fields or only the
 * changed ones, loads from a string dictionary, saves, inserts or deletes itself, and gets its
 * data manager and encryption provider through setters.
 */
using System.Collections.Generic;

public interface IRenrenorModel
{
    string GetPrimaryKey();

    string GetTableName();

    List<string> GetFields(bool bOnlyChanged);

    bool Load(Dictionary<string, string> dData);

    string GetString(string sField);

    int GetInt(string sField);

    bool Save();

    long Insert();

    bool Delete();

    void SetDataManager(IRenrenorDataManager pManager);

    /// <summary>
    /// Takes the global IEncryption, not Solmevio.Crypto.IEncryption.
    /// </summary>
    void SetEncryptionProvider(IEncryption pEncryption);

    void LoadDefaultData();

    void PrepareforInsert();

    void PrepareforSave();
}
