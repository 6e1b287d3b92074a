/*
 * Parses a quality XML into quality sets and device conditions, then writes one set onto Unity's
 * QualitySettings. SetAutoQuality matches the running device against the conditions and passes the
 * first match's level to SetQualityLevel(int). That method finds the set by level, falling back to
 * level 2, and hands it to the protected overload that writes every setting. The applied level is
 * persisted in PlayerPrefs, and the set is kept in a static field that the static shadow helpers
 * read. Parsing must come first; with an empty list an error is logged and nothing changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class RenrenorQualitySettings
{
    /// <summary>
    /// One &lt;Quality&gt; entry. Its level is the key SetQualityLevel(int) searches, and the other
    /// fields are copied onto QualitySettings.
    /// </summary>
    protected struct QualityLevelSet
    {
        public int                  level;

        public int                  pixelLightCount;
        public TextureLimit         textureQuality;
        public AnisotropicFiltering anisotropicFiltering;
        public AntiAliasingLevel    antiAliasing;

        public ShadowLevel          shadow;
        public ShadowProjection     shadowProjection;
        public int                  shadowDistance;
        public ShadowCascades       shadowCascades;

        public BlendWeights         blendWeights;
        public VSyncCount           vSyncCount;
        public float                lodBias;
        public int                  maximumLODLevel;
        public int                  particleRaycastBudget;
        public bool                 metalParticles;
    }
    /// <summary>
    /// One &lt;device&gt; entry: a target level plus matching rules that SetAutoQuality tests.
    /// </summary>
    protected struct DeviceCondition
    {
        public int  level;
        public int  screenWidthBiggerThan;

        public string  graphic;
        public string  deviceModel;
        public string  processorType;
        public string  platform;
    }

    /// <summary>
    /// The integer value is passed to QualitySettings.SetQualityLevel, so it also selects Unity's
    /// preset index; Disabled turns SetShadowEnabled into a no-op.
    /// </summary>
    protected enum ShadowLevel
    {
        Disabled    = 0,
        Level1      = 1,
        Level2      = 2,
        Level3      = 3,
        Level4      = 4,
        Level5      = 5
    }
    /// <summary>
    /// Values are multisample counts written straight to QualitySettings.antiAliasing; Level3 and
    /// Max share 8.
    /// </summary>
    protected enum AntiAliasingLevel
    {
        Disabled    = 0,
        Level1      = 2,
        Level2      = 4,
        Level3      = 8,
        Max         = 8
    }
    /// <summary>
    /// Written to masterTextureLimit, where each step halves texture resolution; e.g. Quarter (2)
    /// gives quarter-size textures.
    /// </summary>
    protected enum TextureLimit
    {
        Full    = 0,
        Half    = 1,
        Quarter = 2,
        Eighth  = 3
    }
    protected enum VSyncCount
    {
        DontSynch           = 0,
        EveryVBlank         = 1,
        EverySecondVBlank   = 2
    }
    protected enum ShadowCascades
    {
        None    = 0,
        Two     = 2,
        Four    = 4
    }



    /// <summary>
    /// Baseline for every parsed &lt;Quality&gt; entry. Only lodBias 0.3 and particleRaycastBudget
    /// 4 survive a missing attribute, because the other fields are reread with their own fallbacks.
    /// </summary>
    protected QualityLevelSet DefaultQualityLevel
    {
        get
        {
            QualityLevelSet set             ;
            set.level                       = 0;
            set.pixelLightCount             = 0;
            set.textureQuality              = TextureLimit.Eighth;
            set.anisotropicFiltering        = AnisotropicFiltering.Disable;
            set.antiAliasing                = AntiAliasingLevel.Disabled;
            set.shadow                      = ShadowLevel.Disabled;
            set.shadowProjection            = UnityEngine.ShadowProjection.CloseFit;
            set.shadowDistance              = 0;
            set.shadowCascades              = ShadowCascades.None;
            set.blendWeights                = UnityEngine.BlendWeights.FourBones;
            set.vSyncCount                  = VSyncCount.DontSynch;
            set.lodBias                     = 0.3f;
            set.maximumLODLevel             = 0;
            set.particleRaycastBudget       = 4;
            set.metalParticles              = false;

            return set;
        }
    }

    // Normal condition to set Quality as default
    protected DeviceCondition DefaultCondition
    {
        get
        {
            // AddDeviceCondition overwrites every field, and a missing width becomes 0, so this -1
            // never reaches SetAutoQuality.
            DeviceCondition set     ;
            set.level               = 0;
            set.screenWidthBiggerThan   = -1;
            set.graphic             = string.Empty;
            set.deviceModel         = string.Empty;
            set.processorType       = string.Empty;
            set.platform            = string.Empty;
            return set;
        }
    }



    /// <summary>
    /// Number of &lt;Quality&gt; entries from the last parse, shared by all instances.
    /// </summary>
    public static int QualityAmount = 0;

    /// <summary>
    /// A missing key reads as -1, which GraphicSettings treats as no stored level.
    /// </summary>
    private const string QualityKey = "GameAutoQualityLevel";
    public static int QualityLevel
    {
        get
        {
            return PlayerPrefs.GetInt(QualityKey, -1);
        }
        set
        {
            PlayerPrefs.SetInt(QualityKey, value);
        }
    }


    List<QualityLevelSet>   m_pQualityList      = new List<QualityLevelSet>();
    List<DeviceCondition>   m_pDeviceCondition  = new List<DeviceCondition>();

    /// <summary>
    /// Static so the static shadow helpers can read it; before any set is applied, its shadow is 0
    /// (Disabled).
    /// </summary>
    static QualityLevelSet m_pCurrentLevelSet = new QualityLevelSet();

    public RenrenorQualitySettings(XmlDocument pDoc)
    {
        LoadXmlData(pDoc);
    }

    public void LoadXmlData(XmlDocument pDoc)
    {
        // A null document leaves the lists and QualityAmount as they were.
        if (pDoc == null)
        {
            Debug.LogError("Noooo XML data...");
            return;
        }

        // Clear our lists
        m_pQualityList.Clear();
        m_pDeviceCondition.Clear();

        // Only <Quality> and <device> children of a top-level <QualitySettings> element are read.
        // They keep document order, which decides which entry matches first.
        foreach(XmlNode pNode in pDoc.ChildNodes)
        {
            if (pNode.Name == "QualitySettings")
            {
                foreach (XmlNode pChild in pNode.ChildNodes)
                {
                    if (pChild.Name == "Quality")
                    {
                        AddQualityLevel(pChild);
                    }
                    else if (pChild.Name == "device")
                    {
                        AddDeviceCondition(pChild);
                    }
                }
            }
        }
        
        QualityAmount = m_pQualityList.Count;
    }

    void AddQualityLevel(XmlNode pNode)
    {
        QualityLevelSet set = DefaultQualityLevel;

        // level and metalParticles are read without a missing-attribute fallback, so every
        // <Quality> entry needs both.
        set.level                   = pNode.Attributes["level"].Value.ToInt(0);
        set.pixelLightCount         = Int(pNode, "pixelLightCount", 0);
        set.textureQuality          = (TextureLimit)Int(pNode, "textureQuality",0);
        set.anisotropicFiltering    = (AnisotropicFiltering)Int(pNode, "anisotropicFiltering",0);
        set.antiAliasing            = (AntiAliasingLevel)Int(pNode, "antiAliasing",0);
        set.shadow                  = (ShadowLevel)Int(pNode, "shadow",0);
        set.shadowProjection        = (ShadowProjection)Int(pNode, "shadowProjection",0);
        set.shadowDistance          = Int(pNode, "shadowDistance",0);
        set.shadowCascades          = (ShadowCascades)Int(pNode, "shadowCascades",0);
        // A missing blendWeights becomes 1 (Unity's OneBone), not the FourBones baseline.
        set.blendWeights            = (BlendWeights)Int(pNode, "blendWeights",1);
        set.vSyncCount              = (VSyncCount)Int(pNode, "vSyncCount",0);
        set.lodBias                 = Float(pNode, "lodBias",set.lodBias);
        set.maximumLODLevel         = Int(pNode, "maximumLODLevel",0);
        set.particleRaycastBudget   = Int(pNode, "particleRaycastBudget",set.particleRaycastBudget);
        // Convert.ToBoolean accepts "true" or "false" in any case and throws FormatException on
        // other text.
        set.metalParticles          = Convert.ToBoolean( pNode.Attributes["metalParticles"].Value );

        m_pQualityList.Add(set);

    }
    void AddDeviceCondition(XmlNode pNode)
    {
        DeviceCondition set = DefaultCondition;
        set.level                   = Int(pNode, "level",0);
        set.screenWidthBiggerThan   = Int(pNode, "screenWidthBiggerThan",0);
        set.graphic                 = String(pNode, "graphic");
        set.deviceModel             = String(pNode, "deviceModel");
        set.processorType           = String(pNode, "processorType");
        set.platform                = String(pNode, "platform");
        m_pDeviceCondition.Add(set);
    }

    /// <summary>
    /// A missing attribute gives an empty string, which SetAutoQuality treats as no rule.
    /// </summary>
    string String(XmlNode pNode, string sKey)
    {
        if (pNode.Attributes[sKey] != null)
        {
            return pNode.Attributes[sKey].Value;
        }
        return string.Empty;
    }
    /// <summary>
    /// Falls back to iDefault when the attribute is absent; a present value goes to ToInt with the
    /// same default.
    /// </summary>
    int Int(XmlNode pNode, string sKey, int iDefault)
    {
        if (pNode.Attributes[sKey] != null)
        {
            return pNode.Attributes[sKey].Value.ToInt(iDefault);
        }
        return iDefault;
    }
	
	float Float(XmlNode pNode, string sKey, float fDefault)
    {
        if (pNode.Attributes[sKey] != null)
        {
            return pNode.Attributes[sKey].Value.ToFloat(fDefault);
        }
        return fDefault;
    }
	

	
	
	
    /// <summary>
    /// Applies the first condition, in XML order, whose active rules all pass. If none matches,
    /// nothing is applied and the stored level stays unchanged.
    /// </summary>
    public void SetAutoQuality()
    {
        int    iWidth       = Screen.width;
        string sGraphicCard = SystemInfo.graphicsDeviceVersion;
        string sDeviceModel = SystemInfo.deviceModel;
        string sProcessor   = SystemInfo.processorType;
        string sPlatform    = Application.platform.ToString();
        
        if (m_pQualityList.Count <= 0 && m_pDeviceCondition.Count <= 0)
        {
            Debug.LogError(
                "Coudn't Set auto quality. " + 
                "m_pQualityList.Count[" + m_pQualityList.Count + "] " +
                "m_pDeviceCondition.Count[" + m_pDeviceCondition.Count + "]"
                );
            return;
        }

        for(int i = 0; i<m_pDeviceCondition.Count; ++i)
        {
            DeviceCondition condition = m_pDeviceCondition[i];

            // A positive threshold needs a width of at least that value. With 1280, a 1280-pixel
            // screen passes and a 1080-pixel one is skipped; 0 turns the check off.
            if (condition.screenWidthBiggerThan > 0 && iWidth < condition.screenWidthBiggerThan)
                continue;

            // String rules are case-sensitive substring tests that apply only when longer than two
            // characters, so an empty string acts as a wildcard.
            if (condition.graphic.Length > 2 && !sGraphicCard.Contains(condition.graphic))
                continue;

            if (condition.deviceModel.Length > 2 && !sDeviceModel.Contains(condition.deviceModel))
                continue;

            if (condition.processorType.Length > 2 && !sProcessor.Contains(condition.processorType))
                continue;

            if (condition.platform.Length > 2 && !sPlatform.Contains(condition.platform))
                continue;

            SetQualityLevel(condition.level);
            // A later condition cannot override the first match.
            break;
        }
    }

    /// <summary>
    /// Uses the first set whose level equals iLevel, so later duplicates are never reached. If none
    /// matches, it retries once with level 2; if 2 is also missing, nothing is applied and the
    /// recursion stops.
    /// </summary>
    public void SetQualityLevel(int iLevel)
    {
        if (m_pQualityList.Count == 0)
        {
            Debug.LogError("m_pQualityList.Count IS EMPTY");
            return;
        }

        for (int i = 0; i < m_pQualityList.Count; ++i)
        {
            if (m_pQualityList[i].level == iLevel)
            {
                SetQualityLevel(m_pQualityList[i]);
                return;
            }
        }

        // Can't find a level set? Try to set Medium(2) quality
        if (iLevel != 2)
            SetQualityLevel(2);
    }


    protected void SetQualityLevel(QualityLevelSet pQuality)
    {

        // Stored first so that SetShadowEnabled and GetShadowDistance read this set.
        m_pCurrentLevelSet = pQuality;

        int shadowLevel = (int)pQuality.shadow;
        // Switching Unity's quality level replaces the individual settings, so it comes before
        // them. Otherwise the preset would overwrite this set's values. E.g. shadow Level3 selects
        // preset 3.
        if (QualitySettings.GetQualityLevel() != shadowLevel)
        {
            QualitySettings.SetQualityLevel(shadowLevel);
        }

        QualitySettings.pixelLightCount = pQuality.pixelLightCount;
        QualitySettings.masterTextureLimit = (int)pQuality.textureQuality;
        QualitySettings.anisotropicFiltering = pQuality.anisotropicFiltering;
        QualitySettings.antiAliasing = (int)pQuality.antiAliasing;

        QualitySettings.shadowProjection = pQuality.shadowProjection;
        QualitySettings.shadowDistance = (float)pQuality.shadowDistance;
        QualitySettings.shadowCascades = (int)pQuality.shadowCascades;

        QualitySettings.blendWeights = pQuality.blendWeights;
        QualitySettings.vSyncCount = (int)pQuality.vSyncCount;

        QualitySettings.lodBias = pQuality.lodBias;
        QualitySettings.maximumLODLevel = pQuality.maximumLODLevel;
        QualitySettings.particleRaycastBudget = pQuality.particleRaycastBudget;
        // The set's metalParticles flag overwrites GraphicSettings.m_bIsMetalAPI, which IsMetalAPI
        // and Dump then report.
        GraphicSettings.m_bIsMetalAPI = pQuality.metalParticles;

        
        // Persists the level actually applied, so a fallback to 2 is what the next launch
        // restores.
        QualityLevel = pQuality.level;

        Dump();
    }

    /// <summary>
    /// Reads back the live QualitySettings values after they have been written.
    /// </summary>
    void Dump()
    {
        RenrenorDebug.LogWarning(
            "==> Dump RenrenorQualitySettings:" +
            "\n==> Render" +
            "\nQualitySettings.QualityLevel[" + QualitySettings.GetQualityLevel() + "]" +
            "\nQualitySettings.pixelLightCount[" + QualitySettings.pixelLightCount + "]" +
            "\nQualitySettings.masterTextureLimit[" + QualitySettings.masterTextureLimit + "]" +
            "\nQualitySettings.anisotropicFiltering[" + QualitySettings.anisotropicFiltering + "]" +
            "\nQualitySettings.antiAliasing[" + QualitySettings.antiAliasing + "]" +
            "\n==> Shadow" +
            "\nQualitySettings.shadowProjection[" + QualitySettings.shadowProjection + "]" +
            "\nQualitySettings.shadowDistance[" + QualitySettings.shadowDistance + "]" +
            "\nQualitySettings.shadowCascades[" + QualitySettings.shadowCascades + "]" +
            "\n==> Other" +
            "\nQualitySettings.blendWeights[" + QualitySettings.blendWeights + "]" +
            "\nQualitySettings.vSyncCount[" + QualitySettings.vSyncCount + "]" +
            "\nQualitySettings.lodBias[" + QualitySettings.lodBias + "]" +
            "\nQualitySettings.maximumLODLevel[" + QualitySettings.maximumLODLevel + "]" +
            "\nQualitySettings.particleRaycastBudget [" + QualitySettings.particleRaycastBudget + "]" +
            "\n==> Custom" +
            "\nMetalAPI [" + GraphicSettings.IsMetalAPI() + "]" +
            "\n"
        );
    }

    /// <summary>
    /// Toggles shadows by distance only. Enabling restores the current set's distance and disabling
    /// sets 0. It does nothing when that set has shadows disabled or no set has been applied yet.
    /// </summary>
    public static void SetShadowEnabled(bool bEnabled)
    {
        if (m_pCurrentLevelSet.shadow == ShadowLevel.Disabled)
            return;

        if (bEnabled)
        {
            SetShadowDistance(m_pCurrentLevelSet.shadowDistance);
        }
        else
        {
            SetShadowDistance(0);
        }
    }
	
	/// <summary>
	/// Writes only the live value; m_pCurrentLevelSet keeps its distance, so SetShadowEnabled(true)
	/// can restore it.
	/// </summary>
	public static void SetShadowDistance(float fValue)
    {
        QualitySettings.shadowDistance =fValue;
    }
	
	/// <summary>
	/// Returns the applied set's configured distance, not the live one, so it stays e.g. 50 after
	/// SetShadowEnabled(false) sets 0.
	/// </summary>
	public static float GetShadowDistance()
    {
        return m_pCurrentLevelSet.shadowDistance;
    }
}
