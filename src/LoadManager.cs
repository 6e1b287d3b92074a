using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Reads the books and their chapters (levels) from the game data and answers questions about
/// them. The books file is a JSON object keyed by book name; the levels file is a JSON array of
/// { "name": "b&lt;book id&gt;_l&lt;chapter, three digits&gt;", "content": "&lt;chapter JSON as text&gt;" }.
/// Both are read on first use and again after ReloadLevels.
/// </summary>
public class LoadManager : Singleton<LoadManager>
{
	/// <summary>
	/// Where a chapter sits: its book, its one-based place in the book and its data.
	/// </summary>
	protected class ChapterInfo
	{
		public JSONNode m_pBook;
		public int m_iIndex;
		public JSONNode m_pData;
	}

	protected JSONNode m_pBooksData = null;
	protected Dictionary<string, JSONNode> m_dLevels = null;
	protected Dictionary<int, ChapterInfo> m_dChapters = null;

	/// <summary>
	/// Drops the data read so far; the next question reads the books and levels again, so
	/// downloaded levels take effect.
	/// </summary>
	public void ReloadLevels()
	{
		m_pBooksData = null;
		m_dLevels = null;
		m_dChapters = null;
	}

	public JSONNode GetBooksData()
	{
		Load();
		return m_pBooksData;
	}

	public JSONNode GetBookData(string sBookName)
	{
		Load();
		return m_pBooksData[sBookName];
	}

	/// <summary>
	/// The chapter data by level name, e.g. "b2_l007"; null when there is no such level.
	/// </summary>
	public JSONNode GetChapterData(string sChapterName)
	{
		Load();
		JSONNode pData;
		if (m_dLevels.TryGetValue(sChapterName, out pData))
		{
			return pData;
		}
		return null;
	}

	public JSONNode GetChapterDataWithId(int iChapterId)
	{
		ChapterInfo pInfo = GetChapterInfo(iChapterId);
		return pInfo != null ? pInfo.m_pData : null;
	}

	/// <summary>
	/// The story books: books that are neither hidden (not_shown) nor event books. Their ids run
	/// from 1 to this count.
	/// </summary>
	public int GetNumberOfBooks()
	{
		Load();
		int iCount = 0;
		for (int i = 0; i < m_pBooksData.Count; i++)
		{
			if (IsStoryBook(m_pBooksData[i]))
			{
				iCount++;
			}
		}
		return iCount;
	}

	/// <summary>
	/// Chapters of all story books together; chapter ids of the story books run from 1 to this
	/// count.
	/// </summary>
	public int GetNumberOfChapters()
	{
		Load();
		int iCount = 0;
		for (int i = 0; i < m_pBooksData.Count; i++)
		{
			if (IsStoryBook(m_pBooksData[i]))
			{
				iCount += m_pBooksData[i]["number_of_chapters"].AsInt;
			}
		}
		return iCount;
	}

	/// <summary>
	/// Chapters of the book with this id (given as text); 0 for an unknown book.
	/// </summary>
	public int GetNumberOfChapters(string sBookId)
	{
		Load();
		for (int i = 0; i < m_pBooksData.Count; i++)
		{
			if (m_pBooksData[i]["id"].Value == sBookId)
			{
				return m_pBooksData[i]["number_of_chapters"].AsInt;
			}
		}
		return 0;
	}

	/// <summary>
	/// The id of the book holding the chapter; 0 for an unknown chapter.
	/// </summary>
	public int GetChapterBookIdByChapterId(int iChapterId)
	{
		ChapterInfo pInfo = GetChapterInfo(iChapterId);
		return pInfo != null ? pInfo.m_pBook["id"].AsInt : 0;
	}

	public int GetBookId(int iChapterId)
	{
		return GetChapterBookIdByChapterId(iChapterId);
	}

	/// <summary>
	/// The one-based place of the chapter in its book; -1 for an unknown chapter.
	/// </summary>
	public int GetChapterIndex(int iChapterId)
	{
		ChapterInfo pInfo = GetChapterInfo(iChapterId);
		return pInfo != null ? pInfo.m_iIndex : -1;
	}

	/// <summary>
	/// The stars needed to unlock the book holding the chapter; 0 for an unknown chapter.
	/// </summary>
	public int GetBookStars(int iChapterId)
	{
		ChapterInfo pInfo = GetChapterInfo(iChapterId);
		return pInfo != null ? pInfo.m_pBook["stars_to_unlock"].AsInt : 0;
	}

	public bool IsChapterEvent(int iChapterId)
	{
		ChapterInfo pInfo = GetChapterInfo(iChapterId);
		return pInfo != null && pInfo.m_pBook["is_event"].AsBool;
	}

	protected static bool IsStoryBook(JSONNode pBook)
	{
		return !pBook["not_shown"].AsBool && !pBook["is_event"].AsBool;
	}

	protected ChapterInfo GetChapterInfo(int iChapterId)
	{
		Load();
		ChapterInfo pInfo;
		m_dChapters.TryGetValue(iChapterId, out pInfo);
		return pInfo;
	}

	/// <summary>
	/// Reads the books and levels files if they are not read yet, and indexes every chapter of
	/// every book by the id in its data ("level"/"id").
	/// </summary>
	protected void Load()
	{
		if (m_pBooksData != null)
		{
			return;
		}

		GameDataDownloader pDownloader = GameDataDownloader.GetInstance();

		m_dLevels = new Dictionary<string, JSONNode>();
		string sLevels = pDownloader.GetFile(GameDataDownloader.FILES.Levels);
		if (!string.IsNullOrEmpty(sLevels))
		{
			foreach (JSONNode pLevel in JSON.Parse(sLevels).AsArray)
			{
				m_dLevels[pLevel["name"].Value] = JSON.Parse(pLevel["content"].Value);
			}
		}
		else
		{
			Debug.LogError("LoadManager: no levels data");
		}

		m_dChapters = new Dictionary<int, ChapterInfo>();
		string sBooks = pDownloader.GetFile(GameDataDownloader.FILES.books);
		if (!string.IsNullOrEmpty(sBooks))
		{
			m_pBooksData = JSON.Parse(sBooks);
		}
		else
		{
			Debug.LogError("LoadManager: no books data");
			m_pBooksData = new JSONClass();
		}

		for (int i = 0; i < m_pBooksData.Count; i++)
		{
			JSONNode pBook = m_pBooksData[i];
			int iChapters = pBook["number_of_chapters"].AsInt;
			for (int iIndex = 1; iIndex <= iChapters; iIndex++)
			{
				JSONNode pData;
				if (m_dLevels.TryGetValue("b" + pBook["id"].Value + "_l" + iIndex.ToString("000"), out pData))
				{
					ChapterInfo pInfo = new ChapterInfo();
					pInfo.m_pBook = pBook;
					pInfo.m_iIndex = iIndex;
					pInfo.m_pData = pData;
					m_dChapters[pData["level"]["id"].AsInt] = pInfo;
				}
			}
		}
	}
}
