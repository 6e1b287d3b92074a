/*
 * Fills a power-up description popup from PowerupPvpData: name, category, duration, cooldown, cast
 * target, cast limit, description, icon and unlock text. It then calls the base PopUp Init for a
 * single confirm button aimed at this object's OnClose. GetUnlockedAtText is static and returns an
 * empty string for unlocked power-ups.
 */
using System;
using UnityEngine;

public class PowerUpDescriptionPopUp : PopUp
{
	[SerializeField]
	private UILabel powerUpName;

	[SerializeField]
	private UILabel powerUpType;

	[SerializeField]
	private UILabel powerUpDuration;

	[SerializeField]
	private UILabel powerUpCooldown;

	[SerializeField]
	private UILabel powerUpCastTarget;

	[SerializeField]
	private UILabel powerUpCastLimit;

	[SerializeField]
	private UILabel powerUpDescription;

	[SerializeField]
	private UILabel powerUpUnlockedAt;

	[SerializeField]
	private Pooks.PowerupSprite m_pPowerupSprite;

	public void Init(Pooks.PowerupPvpData powerUpPvpData)
	{
		// Falls back to the power-up type's enum name when no name text id is set.
		string displayName = (!string.IsNullOrEmpty(powerUpPvpData.GetTextIdName())) ? StringTable.GetText(powerUpPvpData.GetTextIdName()) : powerUpPvpData.GetPowerupType().ToString();
		// The <PotionCount> and <LifeTime> placeholders are paired with their values. Without a
		// description id, the fixed text nodescription is shown.
		string descriptionText = (!string.IsNullOrEmpty(powerUpPvpData.GetTextIdDescription())) ? StringTable.GetText(powerUpPvpData.GetTextIdDescription(), new object[]
		{
			"<PotionCount>",
			powerUpPvpData.GetPotionCount(),
			"<LifeTime>",
			powerUpPvpData.GetLifeTime()
		}) : "nodescription";
		powerUpName.text = displayName;
		// Each row wraps its label in an NGUI colour tag closed by [-]. The value key comes from
		// the upper-cased enum name, so a category Foo reads POWERUP_CATEGORY_FOO.
		powerUpType.text = "[6D4790FF]" + StringTable.GetText("POWERUP_CATEGORY_LABEL") + ": [-]" + StringTable.GetText("POWERUP_CATEGORY_" + powerUpPvpData.GetCategory().ToString().ToUpper());
		// With zero lifetime, the duration row is hidden and the type label moves into its place.
		if (powerUpPvpData.GetLifeTime() == 0f)
		{
			powerUpDuration.gameObject.SetActive(false);
			powerUpType.transform.localPosition = powerUpDuration.transform.localPosition;
		}
		else
		{
			powerUpDuration.text = "[6D4790FF]" + StringTable.GetText("POWERUP_DURATION_LABEL") + ": [-]" + StringTable.GetText("POWERUP_TIMER_SECONDS", new object[]
			{
				"<time>",
				powerUpPvpData.GetLifeTime().ToString()
			});
		}
		powerUpCooldown.text = "[6D4790FF]" + StringTable.GetText("POWERUP_COOLDOWN_LABEL") + ": [-]" + StringTable.GetText("POWERUP_TIMER_SECONDS", new object[]
		{
			"<time>",
			powerUpPvpData.GetCoolDown().ToString()
		});
		powerUpCastTarget.text = "[6D4790FF]" + StringTable.GetText("POWERUP_CASTTARGET_LABEL") + ": [-]" + StringTable.GetText("POWERUP_CASTTARGET_" + powerUpPvpData.GetCastTarget().ToString().ToUpper());
		powerUpCastLimit.text = "[6D4790FF]" + StringTable.GetText("POWERUP_CASTLIMIT_LABEL") + ": [-]" + powerUpPvpData.GetCastLimit().ToString();
		powerUpDescription.text = descriptionText;
		if (m_pPowerupSprite != null)
		{
			m_pPowerupSprite.SetPowerupType(powerUpPvpData.GetPowerupType());
		}
		this.powerUpUnlockedAt.text = GetUnlockedAtText(powerUpPvpData);
		Init(string.Empty, string.Empty, StringTable.GetText("confirm"), base.gameObject, "OnClose");
	}

	public static string GetUnlockedAtText(Pooks.PowerupPvpData powerupData)
	{
		string result = string.Empty;
		int unlockStage = powerupData.GetUnlockStage();
		// Stage 0 is treated as stage 1 for the book and chapter lookup.
		if (unlockStage == 0)
		{
			unlockStage = 1;
		}
		if (PooksUtility.IsPowerupUnlocked(powerupData))
		{
			return result;
		}
		int bookId = Singleton<LoadManager>.Instance.GetBookId(unlockStage);
		int chapterIndex = Singleton<LoadManager>.Instance.GetChapterIndex(unlockStage);
		// A chapter index of -1 leaves the result empty.
		if (chapterIndex != -1)
		{
			// Names the chapter data file, so book 2, chapter 7 gives b2_l007. Its level_stage
			// entry is the text key for the chapter name.
			string filename = "b" + bookId + "_l" + chapterIndex.ToString("000");
			string key = (string)Singleton<LoadManager>.Instance.GetChapterData(filename)["level"]["level_stage"];
			string chapterName = StringTable.GetText(key);
			result = StringTable.GetText("SP_UNLOCKED_AT", new object[]
			{
				"<book>",
				bookId.ToString(),
				"<chapterName>",
				chapterName
			});
		}
		return result;
	}

	private void OnClose()
	{
	}
}
