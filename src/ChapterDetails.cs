using System.Collections.Generic;
using UnityEngine;
using Pooks;

/// <summary>
/// The page of the open book that describes the chosen chapter: its name, the scores of its
/// stars and the friends ranking of the chapter.
/// </summary>
public class ChapterDetails : MonoBehaviour
{
	[SerializeField]
	private SmallRanking ranking;
	[SerializeField]
	private tk2dTextMesh chapterName;
	[SerializeField]
	private List<tk2dTextMesh> starScores;
	[SerializeField]
	private bool hasMedals = true;

	/// <summary>
	/// Set once the ranking of the shown chapter has been asked for; cleared when the chapter is
	/// deselected, so it is asked again next time.
	/// </summary>
	public bool isRankingAlreadyRequested = false;

	private string levelName;
	private int chapterID;

	public SmallRanking Ranking
	{
		get { return ranking; }
	}

	public bool InputEnabled { get; private set; }

	public bool HasMedals()
	{
		return hasMedals;
	}

	/// <summary>
	/// Shows the chapter: sLevelName is its string table key, starCondition the score of each
	/// star. The ranking is asked for when a Facebook player is logged in.
	/// </summary>
	public void Init(string sLevelName, int iChapterID, GameModeId eGameMode, List<int> starCondition)
	{
		levelName = sLevelName;
		chapterID = iChapterID;

		OnChangeLanguage();

		if (starScores != null)
		{
			for (int i = 0; i < starScores.Count; i++)
			{
				if (starScores[i] != null)
				{
					starScores[i].text = (starCondition != null && i < starCondition.Count) ? starCondition[i].ToString() : string.Empty;
					starScores[i].Commit();
				}
			}
		}

		if (!isRankingAlreadyRequested && RenrenorDirect.Facebook != null && RenrenorDirect.Facebook.IsLogged())
		{
			isRankingAlreadyRequested = true;
			int iRequestedChapterID = iChapterID;
			GameWebService.GetInstance().CallRequestMissionRank(iRequestedChapterID, true, (pRequest, pResponse) =>
			{
				// A reply for a chapter that is no longer shown is dropped.
				if (pResponse.Passed() && chapterID == iRequestedChapterID)
				{
					RankingConfig rankingConfig = new RankingConfig(LayerMask.NameToLayer("Menu"), new Vector3(0f, 0f, -1f), new Vector3(0.8f, 0.8f, 0.8f), new Vector3(0.8f, 0.8f, 0.8f), false);
					ranking.SetupRanking(GameWebService.GetJsonObjectResult(pResponse), rankingConfig);
				}
			});
		}
	}

	/// <summary>
	/// Writes the chapter name again in the current language.
	/// </summary>
	public void OnChangeLanguage()
	{
		if (chapterName != null && levelName != null)
		{
			chapterName.text = StringTable.GetText(levelName);
			chapterName.Commit();
		}
	}

	public void EnableInput()
	{
		InputEnabled = true;
		ranking.EnableInput();
	}

	/// <summary>
	/// When the page is turned, the shown ranking belongs to the chapter being left, so it is
	/// cleared.
	/// </summary>
	public void DisableInput(bool bPageTurned)
	{
		InputEnabled = false;
		ranking.DisableInput();

		if (bPageTurned)
		{
			ranking.Clear();
		}
	}
}
