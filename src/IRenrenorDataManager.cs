/*
 * Storage backend for IRenrenorModel records: it is configured and connected with a string
 * dictionary, then inserts, saves, deletes, finds or queries models.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IRenrenorDataManager
{
    bool Connect(Dictionary<string, string> dConfig);

    void Disconnect();

    void SetConfig(Dictionary<string, string> dConfig);

    bool IsConnected();

    long Insert(IRenrenorModel pModel);

    bool Delete(IRenrenorModel pModel);

    bool Save(IRenrenorModel pModel);

    List<T> Find<T>(string sCondition, params string[] vParameters) where T : IRenrenorModel, new();

    T GetOne<T>(string sCondition, params string[] vParameters) where T : IRenrenorModel, new();

    /// <summary>
    /// UnityEngine.Object is spelled out because System and UnityEngine both define Object.
    /// </summary>
    UnityEngine.Object Query(string sQuery);

    Dictionary<string, string> ExecuteQuery(string sQuery, params string[] vParameters);
}
