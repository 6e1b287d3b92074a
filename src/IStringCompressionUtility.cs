/*
 * Contract to compress a string, restore it, and tell whether one is already compressed.
 */
using UnityEngine;


public interface IStringCompressionUtility
{
    bool IsCompressed(string sString);
    string Compress(string sString);
    string UnCompress(string sString);
}
