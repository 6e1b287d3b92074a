/*
 * Loads named sprite styles from an XML text resource into a dictionary and serves them by name
 * through a lazily created shared instance. GetInstance and HasInstance build that instance and
 * run Init, which reads the resource and passes its text to SetStyle. SetStyle clears the
 * dictionary and rebuilds it from the child elements of each Style element. In the editor it also
 * records group names, which EditorInitStyle uses to build the label and value arrays for a style
 * picker; Clear drops the shared instance so the next access reloads it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using System.Xml;
using UnityEngine;

namespace Solmevio.NGUI
{
	public class SpriteStyleManager
	{
		private const string ASSET_PATH = "GameSettings/Styles/SpriteStyle";

		/// <summary>
		/// Keyed by the Style element's name attribute. A later Style with the same name replaces
		/// the earlier one, since AddStyle assigns through the indexer.
		/// </summary>
		protected readonly Dictionary<string, SpriteStyle>	m_dStyles = new Dictionary<string, SpriteStyle>();

		// editor module
		protected string[]				_editor_m_vStyleGroup;
		/// <summary>
		/// Parallel to the value array filled by EditorInitStyle: entry i here is the label shown
		/// for the style key at entry i there.
		/// </summary>
		protected string[]				_editor_m_vStyleOptionsView;
		protected string[]				_editor_m_vStyleOptionsValue;
		
		private static SpriteStyleManager m_pInstance = null;
		
		public SpriteStyleManager()
		{
		}
		public static SpriteStyleManager GetInstance()
		{
			if(m_pInstance == null){
				m_pInstance = new SpriteStyleManager();
				m_pInstance.Init();
			}
			return m_pInstance;
		}

		/// <summary>
		/// Creates and initialises the instance when none exists, so the result is true once this
		/// has run.
		/// </summary>
		public static bool HasInstance()
		{
			if(m_pInstance == null){
				m_pInstance = new SpriteStyleManager();
				m_pInstance.Init();
			}
			return m_pInstance != null;
		}
		
		public static void Clear()
		{
			m_pInstance = null;
		}
		//--///////////////////////////////////////////////////////////////////////////////////////////--//
		
		public SpriteStyle GetStyle(string sName)
		{
			SpriteStyle pStyle;
			
			// Null, empty and unknown names all return null rather than throwing.
			if(string.IsNullOrEmpty(sName))
				pStyle = null;
			else
			{
				if(m_dStyles.TryGetValue(sName, out pStyle))
				{
				}
				else
					pStyle = null;
			}
			
			return pStyle;
		}
		protected virtual SpriteStyleManager AddStyle(string sName, SpriteStyle pStyle)
		{
			m_dStyles[sName] = pStyle;
			return this;
		}
		//--///////////////////////////////////////////////////////////////////////////////////////////--////--//
		protected void Init()
		{
			// If the resource is missing, the dictionary stays as it was and no error is raised.
			TextAsset pAsset = (TextAsset) Resources.Load(ASSET_PATH, typeof(TextAsset));
			if (pAsset != null)
			{
				SetStyle(pAsset.text);
			}
		}
		public void SetStyle(string sSource)
		{
			// Null or empty text returns before the dictionary is cleared, so the current styles
			// remain.
			if(string.IsNullOrEmpty(sSource))
				return;
			
			XmlDocument doc = new XmlDocument();
			// LoadXml throws on malformed XML, and because it runs before Clear, a bad document
			// leaves the current styles in place.
			doc.LoadXml(sSource);

			m_dStyles.Clear();
			//--||||||||////////////////////////////////////////////////////////////////////--|||||||--//
			XmlNodeList elems1 = doc.GetElementsByTagName("Style");
			int iCount = elems1.Count;
			for(int i = 0; i < iCount; i++) {
				XmlNode node = elems1[i];
				XmlAttribute vAttribute = node.Attributes["name"];
				if(vAttribute != null) {
					string sKey = vAttribute.InnerText;
					
					SpriteStyle pStyle = new SpriteStyle();
					
					// Only direct children are walked through NextSibling, and the XmlElement
					// check skips text and comment nodes.
					XmlNode item = node.FirstChild;
					
					if(Application.isEditor)
					{
						// for editor module
						vAttribute = node.Attributes["group"];
						if(vAttribute != null) {
							pStyle.m_sGroup = vAttribute.InnerText;
						}
					}
					//--|--////////////////////////////////////////////////////////////--|--//
					while(item != null)
					{
						if(item is XmlElement)
						{
							string sElem = item.Name;
							if(sElem == "Color")
							{
								string sColor = item.InnerText;
								if(!string.IsNullOrEmpty(sColor))
								{
									pStyle.AddColor(sColor);
								}
							}
							else if(sElem == "FontSize")
							{
								string sFontSize = item.InnerText;
								if(!string.IsNullOrEmpty(sFontSize))
								{
									int iFontSize = 0;
									if(int.TryParse(sFontSize, out iFontSize))
									{
									}
									else
									{
										Debug.LogWarning("Failed to parse FontSize value of \""+sFontSize+"\" of \""+sKey+"\"!");
									}
									// Runs whether or not parsing succeeded: for "12px" a warning
									// is logged and 0 is added, because TryParse leaves the value
									// at zero.
									pStyle.AddFontSize(iFontSize);
								}
							}
							else if(sElem == "FontName")
							{
								string sFontName = item.InnerText;
								if(!string.IsNullOrEmpty(sFontName))
								{
									pStyle.AddFontName(sFontName);
								}
							}
							else if(sElem == "TrueTypeFontName")
							{
								string sFontName = item.InnerText;
								if(!string.IsNullOrEmpty(sFontName))
								{
									pStyle.AddTrueTypeFontName(sFontName);
								}
							}
							else if(sElem == "SpriteName")
							{
								string sSpriteName = item.InnerText;
								if(!string.IsNullOrEmpty(sSpriteName))
								{
									pStyle.AddSpriteName(sSpriteName);
								}
							}
							else if(sElem == "Duration")
							{
								string sDuration = item.InnerText;
								if(!string.IsNullOrEmpty(sDuration))
								{
									float fDuration;
									// Unlike FontSize, a Duration that fails to parse is dropped
									// without a warning. The invariant culture means "0.5" is read
									// with a dot as the decimal point.
									if(float.TryParse(sDuration, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fDuration))
									{
										pStyle.AddDuration(fDuration);
									}
								}
							}
							else if(sElem == "TextCase")
							{
								string sTextCase = item.InnerText;
								if(!string.IsNullOrEmpty(sTextCase))
								{
									pStyle.AddTextCase(sTextCase);
								}
							}
							else if(sElem == "SubStyle")
							{
								string sSubStyle = item.InnerText;
								if(!string.IsNullOrEmpty(sSubStyle))
								{
									pStyle.AddSubStyle(sSubStyle);
								}
							}
							else if(sElem == "Scale")
							{
								string sScale = item.InnerText;
								if(!string.IsNullOrEmpty(sScale))
								{
									pStyle.AddScale(sScale);
								}
							}
							else if(sElem == "EffectType")
							{
								string sEffectType = item.InnerText;
								if(!string.IsNullOrEmpty(sEffectType))
								{
									pStyle.AddEffectType(sEffectType);
								}
							}
							else if(sElem == "EffectDistance")
							{
								string sEffectDistance = item.InnerText;
								if(!string.IsNullOrEmpty(sEffectDistance))
								{
									pStyle.AddEffectDistance(sEffectDistance);
								}
							}
						}
						item = item.NextSibling;
					}
					//--^^^^^^^^^^^^^^^^^^^^^^^^^^^^--^^^^^^^^^^^^^^^^^^^^^^^^^^^^--//
					
					AddStyle(sKey, pStyle);
				}
			}

			if (Application.isEditor)
			{
				// Picker labels are dropped each time styles are reloaded in the editor.
				_editor_m_vStyleOptionsView = null;

				// editor module
				XmlNodeList pStyleGroups = doc.GetElementsByTagName("Group");
				iCount = pStyleGroups.Count;
				// The array length equals the number of Group elements. A Group without a name
				// leaves a null slot, which EditorInitStyle skips through its IsNullOrEmpty check.
				_editor_m_vStyleGroup = new string[iCount];
				for(int i = 0; i < iCount; i++) {
					XmlAttribute pGroup = pStyleGroups[i].Attributes["name"];
					if(pGroup != null) {
						_editor_m_vStyleGroup[i] = pGroup.InnerText;
					}
				}
			}
		}
		//--/////////////////////////////////////////////////////////////////////////////////////////--------//

		public static void Refresh()
		{
		}

		/// <summary>
		/// Returns the given selection unchanged, and no popup is drawn here.
		/// </summary>
		public static string GUIStylePopup(string sSelected, params GUILayoutOption[] vLayoutOption)
		{
			return sSelected;
		}
		//--//////////////////////////////////////////////////////////////////////////////////////--////////--//
		protected void EditorInitStyle()
		{
			// Init reloads the resource, so when it exists, styles set earlier from other text are
			// replaced.
			Init();

			string[] vGroups = _editor_m_vStyleGroup;
			// The extra slot holds the trailing "none" entry, whose value is the empty string.
			_editor_m_vStyleOptionsView = new string[m_dStyles.Count+1];
			_editor_m_vStyleOptionsValue = new string[m_dStyles.Count+1];
			
			int iIndex = 0;
			foreach(KeyValuePair<string, SpriteStyle> kvp in m_dStyles) {
				string sKey = kvp.Key;
				string sOption = sKey;
				// An explicit group attribute wins. Otherwise the first Group name that is a
				// prefix of the key is used, so key "BtnRed" with group "Btn" gets the label
				// "Btn/BtnRed".
				if(!string.IsNullOrEmpty(kvp.Value.m_sGroup)) {
					sOption = kvp.Value.m_sGroup + "/" + sKey;
				} else if(vGroups != null){
					for(int j = 0; j < vGroups.Length; j++) {
						string sGroup = vGroups[j];
						if(!string.IsNullOrEmpty(sGroup) && sKey.StartsWith(sGroup)) {
							sOption = sGroup + "/" + sKey;
							break;
						}
					}
				}

				_editor_m_vStyleOptionsView[iIndex] = sOption;
				_editor_m_vStyleOptionsValue[iIndex] = sKey;
				iIndex++;
			}
			_editor_m_vStyleOptionsView[iIndex] = "none";
			_editor_m_vStyleOptionsValue[iIndex] = string.Empty;
		}
	}
}
