/*
 * Holds game-wide values: lose-reason keys, economy defaults, resource paths, animation names,
 * result labels and gameplay tuning numbers.
 */
using UnityEngine;
using Solmevio.Localization;

public static class GameConstants
{
	/// <summary>
	/// Each lose-reason string equals its own constant name; as const values they are copied into
	/// calling code at compile time.
	/// </summary>
	public const string LOSE_BY_TIME = "LOSE_BY_TIME";
	public const string LOSE_BY_MOVES = "LOSE_BY_MOVES";
	public const string LOSE_BY_NO_MORE_POTIONS = "LOSE_BY_NO_MORE_POTIONS";
	public const string LOSE_BY_SEAL = "LOSE_BY_SEAL";
	public const string LOSE_BY_NO_MORE_ROOM = "LOSE_BY_NO_MORE_ROOM";
	public const string LOSE_BY_NO_MORE_COMBINATIONS = "LOSE_BY_NO_MORE_COMBINATIONS";
	public const string LOSE_BY_BOMB = "LOSE_BY_BOMB";
	public const string LOSE_BY_CANDLE = "LOSE_BY_CANDLE";
	public const string LOSE_BY_DARK_POTION = "LOSE_BY_DARK_POTION";

	public const double DEFAULT_BUY_PRICE = 0.99; // $ Dolar
	/// <summary>
	/// 300 seconds is five minutes.
	/// </summary>
	public const int DEFAULT_PLAYER_COOLDOWN = 300; // seconds
	public const int DEFAULT_BUY_LIFE = 5;
	public const int DEFAULT_LIFE_PER_PLAY = 1;
	public const int INITIAL_CURRENCY = 1500;

	/// <summary>
	/// The static fields from here down are not readonly, so any code can change them at runtime,
	/// unlike the const values above.
	/// </summary>
	public static string BASE_URL ="http://127.0.0.1/pooks-backend/www/public_html/game_controller.php?file=";
	public static string GAME_BOARD_LOCAL = "_local/GameBoard/gameboardmap";
	public static string POTION_DELIVER_BOARD = "_local/GameBoard/DeliverPotionLevels/deliverpotion_001";
	public static string PAINT_THE_BOARD = "_local/GameBoard/PaintBoardLevels/paintboard-001";
	public static string TILE_BORNING_ANIMATION = "TileBorning";
	public static string TILE_COMBINE_ANIMATION = "TileCombine";
	public static string RESOURCES_LOCAL = "Assets/Resources/";
	public static string LEVELS_LOCAL = "Levels/";
	public static string WIN_RESULT = "WIN";
	public static string LOSE_RESULT = "LOST";
	public static string ENDLESS_RESULT = "ENDLESS";
	public static int PROGRESS_BAR_SCALEX = 24;

	// GAMEPLAY PARAMETERS
	public static int SCORE_MULTIPLIER = 1;
	/// <summary>
	/// Written with float operands so the result is 0.05; 1 / 20 in integer arithmetic would be 0.
	/// </summary>
	public static float SCORE_TO_CURRENCY_RATIO = (1f / 20f);
	public static int UNDO_PRICE = 300;
	public static float CURRENCY_PER_STAR = 50;

	/// <summary>
	/// 360 minutes is six hours.
	/// </summary>
	public static float MIN_MINUTES_TO_REQUEST_FACEBOOK_LIVES = 360f;

	/// <summary>
	/// The time thresholds pair with the move-count thresholds below: alerts start at 10 and speed
	/// up at 5.
	/// </summary>
	public static float TIME_TO_START_ALERT = 10;
	public static float TIME_TO_SPED_UP_ALERT = 5;
	public static int MOVE_COUNT_TO_START_ALERT = 10;
	public static int MOVE_COUNT_TO_SPED_UP_ALERT = 5;
	
	public static int MIN_STAGE_TO_SHOW_DAILY_REWARD = 3;
	
}
