/*
 * Exposes game tuning values read from the GameDefs section of the config reader. It offers
 * key-name constants and typed getters that call the inherited GetString, GetInt, GetFloat and
 * GetStringArray, each with a default for a missing entry. The two GetKeyValue overrides read a
 * key from GameDefs, either at the top level or inside a named node. Some getters post-process the
 * raw value: the store URL is parsed as JSON keyed by platform, and the PvP cooldown may be
 * evaluated as an expression.
 */
using UnityEngine;
using System;

using Solmevio;
using Solmevio.JSON;

public class GameSettingsData : BaseSettingsData
{
	/// <summary>
	/// Key names as stored in GameDefs; some differ from the constant's name, e.g.
	/// TIME_TO_SPEED_ALERT maps to TimeToSpeedUpAlert.
	/// </summary>
	public const string FILTER_APP_USERS = "FilterAppUsers";
	public const string FILTER_APP_NON_USERS = "FilterAppNonUsers";
	public const string LIFE_OBJECT_ID = "LifeObjectId";
	public const string REQUEST_UPDATE_INTERVAL = "RequestUpdateInterval";
	public const string MIN_SESSION_TIME = "MinSessionTime";
	public const string MIN_LEVEL_ID = "MinLevelId";
	public const string PRICE_VALUE = "PriceValue";
	public const string BULK_QUANTITY = "BulkQuantity";
	public const string EXTRA_MOVES_MOVES_TO_ADD = "MovesToAdd";
	public const string UNDO_MOVES = "UndoMoves";
	public const string UNDO_MAX_TILES_TO_MATCH = "MaxTilesToMatch";
	public const string EXTRA_TIME_SECONDS_TO_ADD = "SecondsToAdd";
	public const string DRAG_DECCELERATION = "DragDecceleration";
	public const string MAX_DRAG_SPEED	= "MaxDragSpeed";
	public const string PN_ADDRESS = "PNAddress";
	public const string PUSH_MESSAGES_ID = "PushMessagesId";
	public const string PUSH_MESSAGES_TIME = "PushMessagesTime";
	public const string PUSH_SEPARATOR = "PushSeparator";
	public const string AVAILABLE_LANGUAGES = "AvailableLanguages";
	public const string AVAILABLE_LANGUAGES_FILES = "AvailableLanguagesFiles";
	public const string TIME_TO_START_ALERT = "TimeToStartAlert";
	public const string TIME_TO_SPEED_ALERT = "TimeToSpeedUpAlert";

	public const string MOVE_COUNT_TO_START_ALERT = "MoveCountToStartAlert";
	public const string MOVE_COUNT_TO_SPEED_ALERT = "MoveCountToSpeedUpAlert";

	public const string REQUIRE_TOUCH_OBJECTIVE = "RequireTouchObjective";
	public const string LEVELS_PER_BOOK = "LevelsPerBook";
	public const string NUM_BOOKS = "NumBooks";
	public const string MIN_STAGE_TO_SHOW_ADS = "MinimumStageToShowAds";
	public const string MIN_STAGE_TO_SHOW_DAILY_REWARD = "MinimumStageToShowDailyReward";
	public const string MIN_MINUTES_TO_REQUEST_FACEBOOK_LIVES = "MinMinutesToRequestFacebookLives";
	public const string MIN_STAGE_TO_ASK_FOR_RATE = "MinStageToAskForRate";
	public const string ASK_FOR_RATE_COOLDOWN = "AskForRateCooldown";
	public const string ASK_FOR_RATE_STARTUP_COOLDOWN = "AskForRateStartupCooldown";
	public const string GAME_INPUT_SENSIBILITY = "GameInputSensibility";
	public const string GAME_INPUT_WAIT_MIN_DIST = "GameInputWaitMinDist";

	public GameSettingsData() : base() {}

	protected override string GetKeyValue(string sKey)
	{
		string sValue = null;
		// Every lookup from this class is scoped to the GameDefs section.
		sValue = RenrenorConfigReaderUtility.GetDefsValue("GameDefs", sKey);
		return sValue;
	}
	
	protected override string GetKeyValue(string sNode, string sKey)
	{
		string sValue = null;
		// Same as above, but the key is looked up inside the given node of GameDefs.
		sValue = RenrenorConfigReaderUtility.GetDefsValueInNode("GameDefs", sNode, sKey);
		return sValue;
	}

	public string GetStoreUrl()
	{
		// Uses the platform the app is currently running on.
		return GetStoreUrl(Application.platform);
	}

	public string GetStoreUrl(RuntimePlatform ePlatform)
	{
		string _sUrl = GetString("StoreUrl", string.Empty);
		// Single quotes are swapped for double quotes so the text parses as JSON, e.g.
		// {'Android':'x'} becomes {"Android":"x"}.
		_sUrl = _sUrl.Replace('\'', '"');

		JsonObjectHelper _pStoreJson = new JsonObjectHelper(_sUrl);
		if(_pStoreJson.IsInitialized())
		{
			// The key is the platform enum name, such as Android or IPhonePlayer; a platform
			// missing from the object yields null, while text that does not parse yields an empty
			// string.
			return _pStoreJson.GetString(ePlatform.ToString(), null);
		}
		else
		{
			return string.Empty;
		}
	}

	public float GetPvpCheckFilesCooldown()
	{
		// A result below zero, including the -1 default, sends the lookup to the expression path
		// below; a stored negative number is handled the same way.
		float fPvpCheckFiles = GetFloat("PvpCheckFilesCooldown", -1);
		if(fPvpCheckFiles < 0)
		{
			string sPvpCheckFiles = GetString("PvpCheckFilesCooldown", string.Empty);
			// The raw string is evaluated as an expression; only a float result is used, and any
			// other result falls back to 3600.
			object objPvpCheckFiles = Solmevio.RenrenorEval.Eval(sPvpCheckFiles);
			if(objPvpCheckFiles is float){
				fPvpCheckFiles = (float)objPvpCheckFiles;
			} else {
				fPvpCheckFiles = 3600f * 1f;
			}
		}

		return fPvpCheckFiles;
	}

	public string[] GetPvpChatString()
	{
		// Splits the stored text on commas.
		string[] arrStrings = GetStringArray("PvpChatString", ',', null, true);
		return arrStrings;
	}

    public string[] GetTipsStrings()
    {
        string[] arrStrings = GetStringArray("Tips", ',', null, false);
        return arrStrings;
    }

	public int GetPvpMaxPowerups()
	{
		return GetInt("PvpMaxPowerups", 1);
	}

	public int GetPvpMaxWaitTime()
	{
		return GetInt("PvpMaxWaitTime", 1);
	}

	public string[] GetPvpChatProfiles()
	{
		string[] arrStrings = GetStringArray("PvpChatProfiles", ',', null, true);
		return arrStrings;
	}
	
	public int GetPvpMaxSessionSave()
	{
		return GetInt("PvpMaxSessionSave", 10);
	}
	
	public string GetBoaCompraCheckoutURL()
	{
		return GetString("BoaCompraCheckoutURL", string.Empty);
	}

	public string GetAssetBundlesServer() {
		// Surrounding whitespace is trimmed from the stored value; the default is Editor.
		return GetString("AssetBundlesServer", "Editor").Trim();
	}

	public int GetAssetBundlesExpiration() {
		return GetInt("AssetBundlesExpiration", 12960000);
	}

	public float GetGameInputMinMovementSpeed() {
		// The minimum and maximum input speeds default to 3000 and 5000 when GameDefs has no
		// entry.
		return GetFloat("GameInputMinMovementSpeed", 3000);
	}

	public float GetGameInputMaxMovementSpeed() {
		return GetFloat("GameInputMaxMovementSpeed", 5000);
	}

	public float GetGameEndAnimationDelay() {
		return GetFloat("GameEndAnimationDelay", 0.150f);
	}

	public float GetGameMoveDelayDiffSpeed() {
		return GetFloat("GameMoveDelayDiffSpeed", 0.010f);
	}

	public float GetGamePlayAnimationSpeed() {
		return GetFloat("GamePlayAnimationSpeed", 0.500f);
	}
}
