/*
 * Chooses and applies the graphics quality once per run. The first Awake records its component and
 * calls SetQuality. SetQuality detects a Metal device, parses the quality XML from
 * GameDataDownloader into a RenrenorQualitySettings, and picks a level: forced 5, the level stored
 * in PlayerPrefs, or device auto-detection. SetQualityLevel needs that parse to have run first.
 */
using System.Xml;
using UnityEngine;


public class GraphicSettings : MonoBehaviour
{
    public static bool m_bIsMetalAPI = false;
    public static bool m_bIsMetalDebug = false;

    static RenrenorQualitySettings   m_pQuality;
    static GraphicSettings      m_pGraphicSettings;
    public bool ForceToMaxQuality;

    static bool m_bStarted = false;
    public static bool m_bConfigSetted = false;

    // Use this for initialization
    void Awake()
    {
        // Later instances return here, so SetQuality reads only the first one's ForceToMaxQuality.
        if (m_bConfigSetted)
        {

            return;
        }

        m_pGraphicSettings  = this;
        m_bConfigSetted     = true;

        SetQuality();

    }

    void Start()
    {
        if (ForceToMaxQuality == true)
            SetQualityLevel(5);
    }

    public static bool IsMetalAPI()
    {
        return m_bIsMetalAPI;
    }

    public static bool IsMetalDebug()
    {
        return m_bIsMetalDebug;
    }

    public static void SetQuality()
    {
        if (m_bIsMetalAPI == false)
            m_bIsMetalAPI = (SystemInfo.graphicsDeviceVersion.StartsWith("Metal")) ? true : false;

        RenrenorDebug.LogWarning("IsMetalAPI:" + m_bIsMetalAPI);

        string sQualityConfig = GameDataDownloader.GetInstance().GetFile(GameDataDownloader.FILES.QualitySettings);
        XmlDocument xmlQualitySettings  = new XmlDocument();
        xmlQualitySettings.LoadXml(sQualityConfig);
        m_pQuality                      = new RenrenorQualitySettings(xmlQualitySettings);

        // The XML is reparsed on every call, but the level is chosen only on the first.
        if (m_bStarted == true)
            return;

        m_bStarted = true;

        // Uses the component recorded in Awake, so SetQuality must not run before it.
        if (m_pGraphicSettings.ForceToMaxQuality == true)
        {
            SetQualityLevel(5);
            return;
        }
        else
        {
            if (RenrenorQualitySettings.QualityLevel != -1)
            {
                MainteinStoredQuality();
                return;
            }
        }



        m_pQuality.SetAutoQuality();
    }

    public static void SetQualityLevel(int iLevel)
    {
        if (m_pQuality == null)
        {
            Debug.LogError("XML not loaded yet");
            return;
        }

        // Stored before lookup; if level 5 has no set, the applied fallback overwrites it with 2.
        RenrenorQualitySettings.QualityLevel = iLevel;
        m_pQuality.SetQualityLevel(iLevel);
    }

    static void MainteinStoredQuality()
    {
        m_pQuality.SetQualityLevel(RenrenorQualitySettings.QualityLevel);
    }
}
