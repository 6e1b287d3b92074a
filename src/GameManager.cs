/*
 * Holds process-wide game state in a singleton: on construction it prepares the game data reader,
 * creates the game and player settings objects, and keeps an online flag that is set from outside.
 * Defs gathers fixed identifiers, store item type names and version numbers.
 */
using UnityEngine;

using Solmevio;
using Solmevio.JSON;
using Solmevio.Patterns;

public static class Defs
{	
	public const int GAME_ID = 20;
	public const string GAME_NAME = "Pooks";

	public const string ANDROID_GCM = "YOUR_GCM_SENDER_ID";
	public const string VERSION_NAME = "2.0.1";
    public const int VERSION_CODE = 23;
	public const string BUNDLE_VERSION = "2";
	public const int NETWORK_VERSION = 2;

	public const string MARKET_TRANSACTION_ID = "IAP";
	public const string SHOPPING_INFO_CRYSTAL_TYPE = "pooks_crystal";
	public const string SHOPPING_INFO_ENERGY_TYPE = "pooks_energy";
	public const string SHOPPING_INFO_BOOK_UNLOCK_TYPE = "pooks_book_unlock";

	public static int DOWNLOAD_MAX_ATTEMPTS_XML = 5;
	public static string SERVER_RESPONSE_ERROR_NO_DATA = "ERROR_NO_DATA";
	
	public static string CRASH_REPORTING_UPID = "YOUR_CRASH_REPORTING_PROJECT_ID";
}

public class GameManager : SingletonClass<GameManager>
{	
	private GameSettingsData m_pSettingsData;
	private PlayerSettingsData m_pPlayerSettingsData;
	private bool m_bInitialized = false;
	/// <summary>
	/// Starts false and changes only through SetOnlineStatus.
	/// </summary>
	bool m_bOnlineStatus = false;
	
	public GameManager() : base(){ Init();}

	public GameSettingsData GameDefs
	{
		get{ return m_pSettingsData; }
	}
	
	public PlayerSettingsData PlayerDefs
	{
		get { return m_pPlayerSettingsData; }
	}

	~GameManager() { DeInit(); }
	
	public void Init()
	{
		// Because of this guard, repeated calls keep the existing settings objects; Init rebuilds
		// them only after DeInit has cleared the flag.
		if (m_bInitialized) { return; }
	
		m_bInitialized = true;

		// The data reader is set up before either settings object is created.
		SetupGameDataReader();

		m_pSettingsData = new GameSettingsData();
		m_pPlayerSettingsData = new PlayerSettingsData();
	}
	
	public void DeInit()
	{	
		Debug.Log("GameManager.DeInit");
		
		m_bInitialized = false;
	}
	
	public void SetupGameDataReader()
	{
		GamedataReaderUtility.Init();
	}

	public bool IsOnline()
	{
		return m_bOnlineStatus;
	}

	public void SetOnlineStatus(bool bStatus)
	{
		m_bOnlineStatus = bStatus;
	}

	public string GetVersion()
	{
        return Defs.VERSION_CODE + "." + Defs.VERSION_NAME;
	}
}
