/*
 * Contract for objects that write themselves to a JSON string and load back from one.
 */
using UnityEngine;


public interface IJsonObject
{
    string ToJson();
    void FromJson(string sJson);
}
