using System;

namespace Solmevio.JSON
{
    /// <summary>
    /// Names the JSON key of a field of a ReflectedJsonObjectData.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class JsonFieldAttribute : Attribute
    {
        public string Name { get; private set; }

        public JsonFieldAttribute(string sName)
        {
            Name = sName;
        }
    }
}
