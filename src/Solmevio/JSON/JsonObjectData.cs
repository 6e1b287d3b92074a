using System.Collections;

namespace Solmevio.JSON
{
    /// <summary>
    /// Base of data objects saved as JSON: subclasses read themselves in FromJsonObject and write
    /// themselves in ToJsonHashtable.
    /// </summary>
    public abstract class JsonObjectData : IJsonObject
    {
        /// <summary>
        /// Text that does not parse reaches FromJsonObject as an uninitialized helper.
        /// </summary>
        public void FromJson(string sJson)
        {
            FromJsonObject(new JsonObjectHelper(sJson));
        }

        public string ToJson()
        {
            return MiniJSON.JsonEncode(ToJsonHashtable());
        }

        public virtual void FromJsonObject(JsonObjectHelper pData)
        {
        }

        public abstract Hashtable ToJsonHashtable();
    }
}
