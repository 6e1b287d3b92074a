using SimpleJSON;

/// <summary>
/// A hidden book (not_shown) that stands for a game mode, unlocked by completing book
/// UnlockBook. Built from its entry in the books data.
/// </summary>
public class GameModeBook
{
	public GameModeBook(JSONNode pBookData)
	{
		UnlockBook = pBookData["UnlockBook"].AsInt;
		BookName = pBookData["BookName"].Value;
		BookDescription = pBookData["BookDescription"].Value;
		BookKey = pBookData["BookKey"].Value;
	}

	public int UnlockBook { get; private set; }

	public string BookName { get; private set; }

	public string BookDescription { get; private set; }

	/// <summary>
	/// The sprite id of the mode's picture.
	/// </summary>
	public string BookKey { get; private set; }
}
