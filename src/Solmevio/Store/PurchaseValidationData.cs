using System.Collections;
using System.Collections.Generic;
using System.Text;
using Solmevio.JSON;

namespace Solmevio.Store
{
    /// <summary>
    /// The saved data of one purchase, as text fields by key, kept until its receipt is
    /// validated. Two instances with the same fields are equal, so a copy read back from disk
    /// finds the original.
    /// </summary>
    public class PurchaseValidationData : IHashtableObject
    {
        public const string STORE_TYPE_KEY = "StoreType";

        private Dictionary<string, string> m_dFields = new Dictionary<string, string>();

        public string ProductIdentifier
        {
            get { return this[RenrenorBaseStore.SAVE_PRODUCT_IDENTIFIER]; }
        }

        public string TransactionReceipt
        {
            get { return this[RenrenorBaseStore.SAVE_TRANSACTION_RECEIPT]; }
        }

        /// <summary>
        /// StoreType of the store that sold the purchase.
        /// </summary>
        public string SellerStoreType
        {
            get { return this[STORE_TYPE_KEY]; }
        }

        /// <summary>
        /// The field's text, or null when it is not set.
        /// </summary>
        public string this[string sKey]
        {
            get
            {
                string sValue;
                return m_dFields.TryGetValue(sKey, out sValue) ? sValue : null;
            }
            set
            {
                m_dFields[sKey] = value;
            }
        }

        public void Add(string sKey, string sValue)
        {
            m_dFields.Add(sKey, sValue);
        }

        public Hashtable ToHashtable()
        {
            Hashtable pTable = new Hashtable();
            foreach (KeyValuePair<string, string> pField in m_dFields)
            {
                pTable[pField.Key] = pField.Value;
            }
            return pTable;
        }

        public void FromHashtable(Hashtable pHashtable)
        {
            m_dFields.Clear();
            if (pHashtable == null)
            {
                return;
            }
            foreach (DictionaryEntry pEntry in pHashtable)
            {
                m_dFields[pEntry.Key.ToString()] = pEntry.Value != null ? pEntry.Value.ToString() : null;
            }
        }

        public override bool Equals(object obj)
        {
            PurchaseValidationData pOther = obj as PurchaseValidationData;
            if (pOther == null || pOther.m_dFields.Count != m_dFields.Count)
            {
                return false;
            }
            foreach (KeyValuePair<string, string> pField in m_dFields)
            {
                string sOther;
                if (!pOther.m_dFields.TryGetValue(pField.Key, out sOther) || sOther != pField.Value)
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            int iHash = 0;
            foreach (KeyValuePair<string, string> pField in m_dFields)
            {
                iHash ^= pField.Key.GetHashCode() ^ (pField.Value != null ? pField.Value.GetHashCode() : 0);
            }
            return iHash;
        }

        /// <summary>
        /// Store and product only; the receipt stays out of logs.
        /// </summary>
        public override string ToString()
        {
            StringBuilder pText = new StringBuilder();
            pText.Append("[").Append(SellerStoreType).Append("] ").Append(ProductIdentifier);
            return pText.ToString();
        }
    }
}
