/*
 * Reads typed settings values through one abstract text lookup that subclasses supply. A
 * caller-given default comes back when the key is missing or its text doesn't parse. Scalar
 * getters call GetKeyValue directly. The array getters go through GetString with a null default,
 * so a missing key and an empty value both give the array default. They then split the text at
 * commas or at a chosen separator.
 */
using System;
using System.Globalization;

public abstract class BaseSettingsData {

	protected BaseSettingsData () {

	}

	/// <summary>
	/// Returns the raw text stored for sKey, or null when there is none; every getter treats null
	/// as missing and falls back to its default.
	/// </summary>
	protected abstract string GetKeyValue (string sKey);

	/// <summary>
	/// The same lookup, for the key inside the node sNode.
	/// </summary>
	protected abstract string GetKeyValue (string sNode, string sKey);

	public int GetInt (string sKey, int iDefault=0) {
		int iRes;
		string sValue = GetKeyValue(sKey);
		if (sValue != null && int.TryParse(sValue, out iRes)) {	return iRes; }
		return iDefault;
	}

	/// <summary>
	/// The key inside the node sNode.
	/// </summary>
	public int GetInt (string sNode, string sKey, int iDefault=0) {
		int iRes;
		string sValue = GetKeyValue(sNode, sKey);
		if (sValue != null && int.TryParse(sValue, out iRes)) {	return iRes; }
		return iDefault;
	}

	public float GetFloat (string sKey, float fDefault=0) {
		float fRes;
		string sValue = GetKeyValue(sKey);
		// Invariant culture with thousands separators allowed, so "1,234.5" reads as 1234.5
		// whatever the device locale is.
		if (sValue != null && float.TryParse(sValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fRes)) { return fRes; }
		return fDefault;
	}

	public double GetDouble (string sKey, double dDefault=0) {
		double dRes;
		string sValue = GetKeyValue(sKey);
		if (sValue != null && double.TryParse(sValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dRes)) { return dRes; }
		return dDefault;
	}

	public string GetString (string sKey, string sDefault="") {
		string sValue = GetKeyValue(sKey);
		if (sValue != null) { return sValue; }
		return sDefault;
	}

	public bool GetBool (string sKey, bool bDefault=false) {
		bool bRes;
		string sValue = GetKeyValue(sKey);
		if (sValue != null && bool.TryParse(sValue, out bRes)) { return bRes; }
		// bool.TryParse accepts "true"/"false" in any letter case, and the text "1" also counts as
		// true; "0" or any other text returns bDefault.
		if (sValue == "1") {	return true; }
		return bDefault;
	}

	protected float[] GetFloatArray (string sKey, float[] vDefault=null) {

		string sValue = GetString(sKey, null);
		
		if (string.IsNullOrEmpty(sValue)) {
			return vDefault;
		}
		
		// Example: "1.5,x,2" gives {1.5, 0, 2}; a part that fails to parse becomes 0 instead of
		// failing the whole array, so the length always equals the number of parts.
		string[] vData = sValue.Split(new char[] {','});
		
		float[] tmpArray = new float[vData.Length];
		
		for (int i=0 ; i<vData.Length ; ++i) {
			
			float fTmp;
			if (float.TryParse(vData[i], out fTmp)) {
				tmpArray[i] = fTmp;
			}
			else {
				tmpArray[i] = 0;
			}
		}
		
		return tmpArray;
		
	}

	protected int[] GetIntArray (string sKey, int[] vDefault=null) {
		
		string sValue = GetString(sKey, null);
		
		if (string.IsNullOrEmpty(sValue)) {
			return vDefault;
		}
		
		// Same rule as GetFloatArray: "3,,5" gives {3, 0, 5}, because an empty or non-numeric part
		// becomes 0.
		string[] vData = sValue.Split(new char[] {','});
		
		int[] tmpArray = new int[vData.Length];
		
		for (int i=0 ; i<vData.Length ; ++i) {
			
			int iTmp;
			if (int.TryParse(vData[i], out iTmp)) {
				tmpArray[i] = iTmp;
			}
			else {
				tmpArray[i] = 0;
			}
		}
		
		return tmpArray;
		
	}

	/// <summary>
	/// The value split at cSeparator, each part trimmed when bTrim is set. An absent key or an
	/// empty value returns vDefault.
	/// </summary>
	public string[] GetStringArray (string sKey, char cSeparator=',', string[] vDefault=null, bool bTrim=true) {

		string sValue = GetString(sKey, null);

		if (string.IsNullOrEmpty(sValue)) {
			return vDefault;
		}

		// Empty parts are kept, so "a,,b" gives three entries, the middle one empty.
		string[] vData = sValue.Split(cSeparator);
		if (bTrim) {
			for (int i=0 ; i<vData.Length ; ++i) {
				vData[i] = vData[i].Trim();
			}
		}
		return vData;
	}

}
