/*
 * Describes one player level by its id, experience value and reward, and through IRewardItem
 * reports that reward as coins named coin, in the given quantity.
 */
using UnityEngine;

[System.Diagnostics.DebuggerDisplay("lv.{m_iLevelId}, Exp = {m_iExperience}, Reward = {m_iReward}")]
public class LevelData : IRewardItem
{
	protected int m_iLevelId;
	protected int m_iExperience;
	protected int m_iReward;

	public LevelData(int iLevelId, int iExperience, int iReward)
	{
		m_iLevelId 		= iLevelId;
		m_iExperience 	= iExperience;
		m_iReward 		= iReward;
	}

	public ITEM_TYPE GetRewardType()
	{
		return ITEM_TYPE.Coin;
	}

	public string GetRewardName()
	{
		return "coin";
	}

	public int GetRewardQuantity()
	{
		return m_iReward;
	}

	public int GetLevel()
	{
		return m_iLevelId;
	}

	public int GetExperience()
	{
		return m_iExperience;
	}
}
