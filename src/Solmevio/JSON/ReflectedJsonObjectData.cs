/*
 * Maps fields marked with JsonFieldAttribute to and from a Hashtable keyed by the attribute's
 * Name. Reading lets the base class go first, then sets each marked field whose key is present;
 * writing builds a fresh table. Both walk from the runtime type up to Object, so marked fields of
 * every ancestor, private ones included, take part.
 */
using System;
using System.Collections;
using System.Reflection;

namespace Solmevio.JSON
{
    /// <summary>
    /// JSON data whose fields are read and written by name through their JsonField attributes.
    /// </summary>
    public abstract class ReflectedJsonObjectData : JsonObjectData
    {
        /// <summary>
        /// With DeclaredOnly at each level of the walk, NonPublic reaches private fields of base
        /// classes, which GetFields on the derived type alone would miss.
        /// </summary>
        private const BindingFlags FIELD_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public override void FromJsonObject(JsonObjectHelper pData)
        {
            base.FromJsonObject(pData);
            FromJsonObjectReflection(pData);
        }

        /// <summary>
        /// Sets every JsonField field whose key is present; fields whose key is missing or whose
        /// value does not convert keep their value.
        /// </summary>
        protected virtual void FromJsonObjectReflection(JsonObjectHelper pData)
        {
            if (!pData.IsInitialized())
            {
                return;
            }

            Hashtable pTable = pData.ToHashtable();
            for (Type pType = GetType(); pType != null; pType = pType.BaseType)
            {
                foreach (FieldInfo pField in pType.GetFields(FIELD_FLAGS | BindingFlags.DeclaredOnly))
                {
                    JsonFieldAttribute pAttribute = (JsonFieldAttribute)Attribute.GetCustomAttribute(pField, typeof(JsonFieldAttribute));
                    if (pAttribute == null || !pTable.ContainsKey(pAttribute.Name))
                    {
                        continue;
                    }

                    // A null conversion leaves the field unchanged, so no field is ever set to
                    // null here.
                    object pValue = JsonObjectHelper.ConvertValue(pTable[pAttribute.Name], pField.FieldType);
                    if (pValue != null)
                    {
                        pField.SetValue(this, pValue);
                    }
                }
            }
        }

        public override Hashtable ToJsonHashtable()
        {
            Hashtable pTable = new Hashtable();
            for (Type pType = GetType(); pType != null; pType = pType.BaseType)
            {
                foreach (FieldInfo pField in pType.GetFields(FIELD_FLAGS | BindingFlags.DeclaredOnly))
                {
                    JsonFieldAttribute pAttribute = (JsonFieldAttribute)Attribute.GetCustomAttribute(pField, typeof(JsonFieldAttribute));
                    if (pAttribute != null)
                    {
                        // Ancestors are visited after the derived type, so when two fields share a
                        // name the one declared highest in the hierarchy wins; values are stored
                        // unconverted.
                        pTable[pAttribute.Name] = pField.GetValue(this);
                    }
                }
            }
            return pTable;
        }
    }
}
