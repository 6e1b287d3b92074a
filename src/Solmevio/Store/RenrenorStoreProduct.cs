using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace Solmevio.Store
{
	/// <summary>
	/// Product data for products. Each store has it's own class for product data which is abstracted into this class.
	/// </summary> 
	[DebuggerDisplay("Title = \"{Title}\", Price = {FormattedPrice}")]
	public class RenrenorStoreProduct : Solmevio.AsyncStore.IRenrenorAsyncStoreProduct
	{
		public RenrenorStoreProduct() { }

		string m_sName;						//bolas_8, bolas_4
		
		// Store identifier.
		string m_eStoreType;

        // Product type
        RenrenorProductType m_eProductType;

		// Product identifier in the store
		string m_sProductIdentifier;

		// Localized title.
		string m_sTitle;

		// Localized description.
		string m_sDescription;

		// Localized price.
		string m_sPrice;

		// Localized currency symbol.
		string m_sCurrencySymbol;

		// Localized currency three letter ISO4217 code; blank if not
		// available on this platform.
		string m_sCurrencyCode;

		// What most people pay, including currency formatting
		string m_sFormattedPrice;

		/// <summary>
		/// Becomes true only when SetProductBody has run, meaning the store returned price data for
		/// the product.
		/// </summary>
		bool m_bEnabledIAP = false;
		public bool IsEnabled() {
			return m_bEnabledIAP;
		}

		// Data 1 can be used for anything you want such as unique identifier for finance. App Code for UI, etc
		string m_data1;

		// Data 2 can be used for anything you want such as unique identifier for finance. App Code for UI, etc
		string m_data2;

		// Data 3 can be used for anything you want such as unique identifier for finance. App Code for UI, etc
		string m_data3;

		// Check if the player already purchased this item for NonConsumables
		bool m_bAlreadyPurchased;

        /// <summary>
        /// Dictionary with a collection of extra data for this product
        /// Obs: We use <string, object> instead of <string, string> to preserve the data type when converting between Json, for instance.
        /// Sample: myproduct[UNITY_TIER_CODE_KEY] = "bolas_8" as string; // Sets the value
        ///         string sTierCode = (string)myproduct[UNITY_TIER_CODE_KEY]; // Retrieve the value
        /// </summary>
        Dictionary<string, object> m_dExtraData = new Dictionary<string, object>();

        #region Queries
        public string Name
		{
			get { return m_sName; }
		}

		public string StoreType
		{
			get { return m_eStoreType; }
		}

        public RenrenorProductType ProductType
        {
            get { return m_eProductType; }
        }

		public string ProductIdentifier
		{
			get { return m_sProductIdentifier; }
		}

		public string Title
		{
			get { return m_sTitle; }
		}

		public string Description
		{
			get { return m_sDescription; }
		}

		public string Price
		{
			get { return m_sPrice; }
		}

		public string CurrencySymbol
		{
			get { return m_sCurrencySymbol; }
		}

		public string CurrencyCode
		{
			get { return m_sCurrencyCode; }
		}

		public string FormattedPrice
		{
			get { return m_sFormattedPrice; }
		}

		public bool AlreadyPurchased
		{
			get { return m_bAlreadyPurchased; }
			set { m_bAlreadyPurchased = value; }
		}

        public Dictionary<string, object> ExtraData
        {
            get { return m_dExtraData; }
        }

        /// <summary>
        /// The setter adds or overwrites the key. The getter returns null for a missing key, which
        /// cannot be told apart from a stored null.
        /// </summary>
        public object this[string pKey]
        {
            set
            {
                if (m_dExtraData.ContainsKey(pKey))
                {
                    m_dExtraData[pKey] = value;
                }
                else
                {
                    m_dExtraData.Add(pKey, value);
                }
            }

            get
            {
                if (m_dExtraData.ContainsKey(pKey))
                {
                    return m_dExtraData[pKey];
                }

                return null;
            }
        }
        #endregion

        public void SetProduct(string sName, string eStore, string sProductIdentifier, RenrenorProductType eProductType, string sTitle,
			string sDescription, string sPrice, string sCurrencySymbol, string sCurrencyCode, string sFormattedPrice)
		{
			SetProductHeader(sName, eStore, sProductIdentifier, eProductType);
            SetProductBody(sTitle, sDescription, sPrice, sCurrencySymbol, sCurrencyCode, sFormattedPrice);
		}

        public void SetProductHeader(string sName, string eStore, string sProductIdentifier, RenrenorProductType eProductType)
        {
            m_sName = sName;
			m_eStoreType = eStore;
            m_sProductIdentifier = sProductIdentifier;
            m_eProductType = eProductType;
        }

        public void SetProductHeader(string sName, string eStore, string sProductIdentifier, RenrenorProductType eProductType, Dictionary<string, object> dExtraData)
        {
            SetProductHeader(sName, eStore, sProductIdentifier, eProductType);
            // Replaces the dictionary by reference; the caller's dictionary becomes this product's
            // extra data.
            m_dExtraData = dExtraData;
        }

        public void SetProductBody(string sTitle,
            string sDescription, string sPrice, string sCurrencySymbol, string sCurrencyCode, string sFormattedPrice)
        {
            m_sTitle = sTitle;
            m_sDescription = sDescription;
            m_sPrice = sPrice;
            m_sCurrencySymbol = sCurrencySymbol;
            m_sCurrencyCode = sCurrencyCode;
            m_sFormattedPrice = sFormattedPrice;

            m_bEnabledIAP = true;
        }

		public bool IsSameStore(string eStore) {
			return m_eStoreType == eStore;
		}

		/// <summary>
		/// Compares Name, identifier and store only, not prices. pProd must not be null.
		/// </summary>
		public bool IsSame(RenrenorStoreProduct pProd) {
			return pProd.Name == Name &&
					pProd.ProductIdentifier == ProductIdentifier &&
					pProd.StoreType == StoreType;
		}

		public string GetFormattedPrice () {
            if (!string.IsNullOrEmpty(FormattedPrice)) {
                // Example: "US$1.99" becomes "$1.99", and "R$4,99" becomes "R$ 4,99".
                string formattedprice = FormattedPrice.Replace("US$", "$");
                if (formattedprice.StartsWith("R$")) {
                    // Replace changes every "R$" in the string, not only the leading one.
                    formattedprice = formattedprice.Replace("R$", "R$ ");
                }
                return formattedprice;
            }
            else {
                return string.Empty;
            }
        }

        public override string ToString()
        {
            var extrastr = string.Empty;

            foreach (var kv in ExtraData)
            {
                extrastr += "=>" + kv.Key + ":[" + kv.Value + "]  ";
            }

            var data = " Name[" + m_sName +
								"] StoreType[" + m_eStoreType +
								"] ProductType[" + m_eProductType +
								"] Price[" + m_sPrice +
								"] CurrencySymbol[" + m_sCurrencySymbol +
								"] CurrencyCode[" + m_sCurrencyCode +
								"] FormattedPrice[" + m_sFormattedPrice +
                                "] Extra: " + extrastr;

            return data;
        }
    }
}
