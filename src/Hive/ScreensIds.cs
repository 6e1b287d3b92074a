/*
 * Name strings for screen objects; Screens locates the gameplay screen with GameObject.Find using
 * GAME_SCREEN.
 */
namespace Hive
{
	public static class ScreensIds 
	{
		public static string INTRO_SCREEN = "IntroScreen";
		public static string BOOK_SELECTION = "BookSelectionScreen";
		public static string CHAPTER_SELECTION = "ChapterSelectionScreen";
		public static string GAME_SCREEN = "GameScreen";
		public static string GAME_OVER_SCREEN = "GameOverScreen";
	}
}
