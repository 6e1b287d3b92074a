/*
 * Converts to and from a Hashtable; separate from the global IRenrenorHashObject.
 */
using System.Collections;

namespace Solmevio.JSON
{
    public interface IHashtableObject
    {
        Hashtable ToHashtable();

        void FromHashtable(Hashtable pHashtable);
    }
}
