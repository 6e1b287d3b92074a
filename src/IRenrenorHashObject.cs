/*
 * Converts an object to and from a Hashtable; it is a separate type from
 * Solmevio.JSON.IHashtableObject.
 */
using System.Collections;

public interface IRenrenorHashObject
{
    void FromHashtable(Hashtable pHash);

    Hashtable ToHashtable();
}
